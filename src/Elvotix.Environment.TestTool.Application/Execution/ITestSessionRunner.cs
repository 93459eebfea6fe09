using System.Threading;
using System.Threading.Tasks;

using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Execution.Models;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Runs test session.
    /// </summary>
    public interface ITestSessionRunner
    {
        /// <summary>
        /// Run test session.
        /// </summary>
        /// <param name="session">Test session to run.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Result of the test session.</returns>
        Task<TestSessionResult> RunAsync(TestSession session, CancellationToken cancellationToken = default);
    }
}
