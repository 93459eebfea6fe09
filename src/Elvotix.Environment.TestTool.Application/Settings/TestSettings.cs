using System.Linq;
using Elvotix.Environment.TestTool.Domain.Execution;
using Microsoft.Extensions.Configuration;

namespace Elvotix.Environment.TestTool.Application.Settings
{
    /// <summary>
    /// Defines test run configuration.
    /// </summary>
    public class TestSettings
    {
        /// <summary>
        /// Gets test settings name registered in configuration options.
        /// </summary>
        public const string Key = "TestSettings";

        /// <summary>
        /// Gets of sets value indicating whether to run test in parallel.
        /// </summary>
        public bool RunInParallel { get; set; }

        /// <summary>
        /// Gets or sets paths to dynamic libraries that contains tests.
        /// </summary>
        public string[] TestSources { get; set; }

        /// <summary>
        /// Gets or sets collection of test cases configurations.
        /// </summary>
        public TestCaseSettings[] TestSuite { get; set; }

        /// <summary>
        /// Get test case configuration.
        /// </summary>
        /// <param name="testInfo">Service to extract test case.</param>
        /// <returns>The test case configuration.</returns>
        internal TestCaseSettings GetTestCaseSettings(TestInfo testInfo)
        {
            // Ids match ignoring case, and the first match wins when the suite lists the same id
            // twice; a missing suite or id yields null.
            return TestSuite?.FirstOrDefault(settings => string.Equals(settings.Id, testInfo.Id, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Get the test parameters configuration.
        /// </summary>
        /// <param name="testInfo">Service to extract test case.</param>
        /// <returns>The test case parameters configuration.</returns>
        internal IConfigurationSection GetTestParametersConfiguration(TestInfo testInfo)
        {
            // Null propagates here when no test case entry matches, so callers must treat a null
            // section as "no parameters configured".
            var testCaseSettings = GetTestCaseSettings(testInfo);
            return testCaseSettings?.Parameters;
        }
    }
}
