using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Elvotix.Environment.TestTool.Domain.Execution;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Runs tests.
    /// </summary>
    public interface ITestRunner
    {
        /// <summary>
        /// Runs tests.
        /// </summary>
        /// <param name="tests">Tests to run.</param>
        /// <param name="recorder">Test run recorder.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task that resolves when all tests are completed.</returns>
        Task RunAsync(IEnumerable<TestCase> tests, ITestRunRecorder recorder, CancellationToken cancellationToken = default);
    }
}
