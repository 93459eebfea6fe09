/*
 * Persists the current list of test cases as the TestSuite of the writable TestSettings. It sorts
 * the cases by Order, maps each one to an ID and its parameters, and writes the result through
 * IWritableOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Domain.Execution;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Infrastructure.Settings
{
    public sealed class TestSettingsUpdater : ITestSettingsUpdater
    {
        private readonly IWritableOptions<TestSettings> _testSettings;
        private readonly ILogger<TestSettingsUpdater> _logger;

        public TestSettingsUpdater(IWritableOptions<TestSettings> testSettings, ILogger<TestSettingsUpdater> logger)
        {
            // Holds the writable settings whose Update both changes the values and writes them to
            // the file.
            _testSettings = testSettings ?? throw new ArgumentNullException(nameof(testSettings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void UpdateTestCases(IEnumerable<TestCase> testCases)
        {
            if (testCases == null)
                throw new ArgumentNullException(nameof(testCases));

            try
            {
                // The lambda runs inside Update, before the file is written.
                _testSettings.Update(settings =>
                {
                    // The query is lazy. ToArray materialises it, so testCases is enumerated once,
                    // in the order given by Order. For example, cases with Order 2 and 1 become
                    // TestSuite [case 1, case 2].
                    IEnumerable<TestCaseSettings> testCaseSettings = testCases.OrderBy(testCase => testCase.Order)
                                                                              .Select(testCase => new TestCaseSettings
                                                                              {
                                                                                  Id             = testCase.TestInfo.Id,
                                                                                  TestParameters = testCase.Parameters
                                                                              });
                    // The whole TestSuite is replaced, so settings for cases not passed in are
                    // dropped.
                    settings.TestSuite = testCaseSettings.ToArray();
                });
            }
            catch (Exception exception)
            {
                // Errors while updating or writing are logged as warnings and swallowed, so
                // callers are not told about a failed save.
                _logger.LogWarning(exception, "Failed to update test settings.");
            }
        }
    }
}
