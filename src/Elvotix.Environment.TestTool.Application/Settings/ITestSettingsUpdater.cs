using System.Collections.Generic;
using Elvotix.Environment.TestTool.Domain.Execution;

namespace Elvotix.Environment.TestTool.Application.Settings
{
    /// <summary>
    /// Updates test settings.
    /// </summary>
    public interface ITestSettingsUpdater
    {
        /// <summary>
        /// Updates test cases in test settings.
        /// </summary>
        /// <param name="testCases">Test cases.</param>
        void UpdateTestCases(IEnumerable<TestCase> testCases);
    }
}
