using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Execution.Models;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Provides methods to record test run.
    /// </summary>
    public interface ITestRunRecorder
    {
        /// <summary>
        /// Records test start.
        /// </summary>
        /// <param name="testCase">Test case that was started.</param>
        void RecordStart(TestCase testCase);

        /// <summary>
        /// Records test end.
        /// </summary>
        /// <param name="testCase">Test case that has ended.</param>
        /// <param name="result">Result of the test session.</param>
        void RecordEnd(TestCase testCase, TestCaseResult result);
    }
}
