/*
 * Runs a whole TestSession: it resets every case to Pending with no result and marks the session
 * InProgress. It then passes the cases to the injected ITestRunner together with a private
 * recorder and returns a TestSessionResult holding the collected results, start time and duration.
 * The recorder updates each TestCase's State and Result as the runner reports progress and gathers
 * results in a ConcurrentBag, so a parallel runner may call it from several threads. Exceptions
 * from the runner are logged and swallowed, the session still ends Completed, and the result holds
 * whatever was recorded before the failure.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Microsoft.Extensions.Logging;

using static Elvotix.Environment.TestTool.Application.Logging.LoggingEvents;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Serves operation to run the tests and record execution.
    /// </summary>
    public class TestSessionRunner : ITestSessionRunner
    {
        private readonly ITestRunner _runner;
        private readonly ILogger<TestSessionRunner> _logger;
        private readonly ITimeTrackerProvider _timeTrackerProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestSessionRunner"/> class.
        /// </summary>
        /// <param name="runner">Service to run tests.</param>
        /// <param name="logger">Service to log messages.</param>
        /// <param name="timeTrackerProvider">Service to track execution time.</param>
        public TestSessionRunner(ITestRunner runner, ILogger<TestSessionRunner> logger, ITimeTrackerProvider timeTrackerProvider)
        {
            _runner = runner ?? throw new ArgumentNullException(nameof(runner));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _timeTrackerProvider = timeTrackerProvider ?? throw new ArgumentNullException(nameof(timeTrackerProvider));
        }

        /// <inheritdoc />
        public async Task<TestSessionResult> RunAsync(TestSession session, CancellationToken cancellationToken = default)
        {
            _logger.LogDebug(RunTestSessionStarting, "Starting to run test session '{Session}'", session.Name);

            session.State = TestSessionState.InProgress;
            // The suite is copied once, so the reset loop and the runner work on the same case
            // instances and the suite is enumerated only once.
            var testSuite = session.TestSuite.ToArray();
            foreach (var testCase in testSuite)
            {
                // Clears the result and state left by an earlier run of the same session.
                testCase.Result = null;
                testCase.State = TestRunState.Pending;
            }

            // A new recorder is created for each call, so results from earlier runs never mix in.
            var recorder = new TestCaseResultAggregator();

            var timeTracker = _timeTrackerProvider.StartNew();
            try
            {
                await _runner.RunAsync(testSuite, recorder, cancellationToken);
                _logger.LogDebug(RunTestSessionCompleted, "The running of test session '{Session}' is completed", session.Name);
            }
            catch (Exception exception)
            {
                // Any exception, cancellation included, is swallowed here, so the caller gets a
                // partial result instead of an exception.
                _logger.LogWarning(RunTestSessionFailed, exception, "Failed to run test session '{Session}'", session.Name);
            }
            finally
            {
                session.State = TestSessionState.Completed;
            }

            timeTracker.Stop();
            // ConcurrentBag keeps no insertion order, so the results may not follow the order of
            // the suite.
            return new TestSessionResult(session, recorder.TestSuite)
            {
                StartTime = timeTracker.StartTime,
                Duration = timeTracker.Elapsed,
            };
        }

        private sealed class TestCaseResultAggregator : ITestRunRecorder
        {
            private readonly ConcurrentBag<TestCaseResult> _testSuite;

            public TestCaseResultAggregator()
            {
                _testSuite = new ConcurrentBag<TestCaseResult>();
            }

            /// <summary>
            /// Each read copies the bag into a new array.
            /// </summary>
            public TestCaseResult[] TestSuite => _testSuite.ToArray();

            void ITestRunRecorder.RecordStart(TestCase testCase)
            {
                testCase.State = TestRunState.InProgress;
            }

            void ITestRunRecorder.RecordEnd(TestCase testCase, TestCaseResult result)
            {
                testCase.Result = result;
                testCase.State = TestRunState.Completed;

                // Add to concurrent collection.
                _testSuite.Add(result);
            }
        }
    }
}
