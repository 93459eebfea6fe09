using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Elvotix.Environment.TestTool.Domain.Execution.Models;

namespace Elvotix.Environment.TestTool.Application.Reporting
{
    /// <summary>
    /// Exports test session results to different formats.
    /// </summary>
    public interface ITestSessionExporter
    {
        /// <summary>
        /// Description for the exporter file type.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Default output file extension (excluding the .)
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Exports test session result.
        /// </summary>
        /// <param name="result">Test result to export.</param>
        /// <param name="stream">Output stream.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task that resolve when exporting is completed.</returns>
        Task ExportAsync(TestSessionResult result, Stream stream, CancellationToken cancellationToken = default);
    }
}
