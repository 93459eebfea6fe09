/*
 * Runs test cases one at a time, awaiting each before starting the next, and turns every run into
 * a TestCaseResult passed to the recorder. RunSingleTestAsync times the case, reports its start,
 * has ITestFactory build the test and runs it on the thread pool, then derives the outcome from
 * the response messages. Exceptions from building or running a test are caught and turned into a
 * Failed result, so one broken test does not stop the loop. Subclasses such as ParallelTestRunner
 * reuse RunSingleTestAsync and change only how RunAsync schedules it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Elvotix.Environment.TestTool.Domain.Models;
using Microsoft.Extensions.Logging;

using static Elvotix.Environment.TestTool.Application.Logging.LoggingEvents;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Serves operation to run the tests.
    /// </summary>
    public class DefaultTestRunner : ITestRunner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultTestRunner"/> class.
        /// </summary>
        /// <param name="testFactory">Service that creates test instances.</param>
        /// <param name="logger">Service to log messages.</param>
        /// <param name="timeTrackerProvider">Service to track execution time.</param>
        public DefaultTestRunner(
            ITestFactory testFactory,
            ILogger<DefaultTestRunner> logger,
            ITimeTrackerProvider timeTrackerProvider)
        {
            TestFactory = testFactory ?? throw new ArgumentNullException(nameof(testFactory));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            TimeTrackerProvider = timeTrackerProvider ?? throw new ArgumentNullException(nameof(timeTrackerProvider));
        }

        /// <summary>
        /// Gets service that creates test instances.
        /// </summary>
        protected ITestFactory TestFactory { get; }

        /// <summary>
        /// Gets service to log messages.
        /// </summary>
        protected ILogger<DefaultTestRunner> Logger { get; }

        /// <summary>
        /// Gets service to track execution time.
        /// </summary>
        protected ITimeTrackerProvider TimeTrackerProvider { get; }

        /// <inheritdoc />
        public virtual async Task RunAsync(IEnumerable<TestCase> tests, ITestRunRecorder recorder, CancellationToken cancellationToken = default)
        {
            // The tests sequence is enumerated once, and an empty sequence records nothing and
            // completes at once.
            foreach (var testCase in tests)
            {
                await RunSingleTestAsync(testCase, recorder, cancellationToken);
            }
        }

        /// <summary>
        /// Runs a single test.
        /// </summary>
        /// <param name="testCase">Test case to run.</param>
        /// <param name="recorder">Service to record test execution.</param>
        /// <param name="cancellationToken">A token for cancellation.</param>
        /// <returns>A task.</returns>
        protected virtual async Task RunSingleTestAsync(TestCase testCase, ITestRunRecorder recorder, CancellationToken cancellationToken = default)
        {
            // The timer starts before the try block, so the recorded duration also covers logging,
            // RecordStart, test creation and any error handling below.
            var timeTracker = TimeTrackerProvider.StartNew();

            TestResponse testResponse;
            TestOutcome testOutcome;
            try
            {
                Logger.LogDebug(RunTestStarting, "Starting to run test '{Test}'", testCase.TestInfo.Id);

                // This call is inside the try, so an exception thrown by the recorder here also
                // becomes a Failed result and RecordEnd is still called.
                recorder.RecordStart(testCase);
                // Task.Run unwraps the task returned by ExecuteAsync, so this await waits for the
                // test to finish. Because the test is created inside the lambda, a TestFactory
                // failure also surfaces from this await.
                testResponse = await Task.Run(() =>
                    {
                        var test = TestFactory.Create(testCase);
                        return test.ExecuteAsync(cancellationToken);
                    });

                // This line is reached only when the test returned normally. A returned response
                // with Error or Abort messages still gives Failed or Aborted here without any
                // exception.
                testOutcome = GetTestOutcome(testResponse);
                Logger.LogDebug(RunTestCompleted, "The running of test '{Test}' is completed", testCase.TestInfo.Id);
            }
            catch (TestRunException exception)
            {
                // The response carried by the exception is kept so its messages reach the result,
                // but the outcome is Failed whatever those messages say.
                testResponse = exception.TestResponse;
                testOutcome = TestOutcome.Failed;
                LogException(exception);
            }
            catch (TestException exception)
            {
                // TestFactory wraps every creation failure in a TestException, so a test that
                // cannot be built ends here with the wrapper's message as its only error.
                testResponse = new TestResponse();
                testResponse.Messages.Add(new TestResultMessage(TestMessageType.Error, exception.Message));
                testOutcome = TestOutcome.Failed;
                LogException(exception);
            }
            catch (Exception exception)
            {
                // Any other exception, cancellation included, is recorded as Failed with a fixed
                // message, and the exception itself is written only to the log.
                testResponse = new TestResponse();
                testResponse.Messages.Add(new TestResultMessage(TestMessageType.Error, "An unexpected error occurred while executing test."));
                testOutcome = TestOutcome.Failed;
                LogException(exception);
            }

            timeTracker.Stop();
            var testCaseResult = new TestCaseResult(testCase, testResponse)
            {
                Outcome = testOutcome,
                StartTime = timeTracker.StartTime,
                Duration = timeTracker.Elapsed,
            };

            // This call is outside the try, so an exception from RecordEnd propagates and, in the
            // sequential loop, leaves the remaining tests unrun.
            recorder.RecordEnd(testCase, testCaseResult);

            void LogException(Exception exception)
            {
                Logger.LogWarning(RunTestFailed, exception, "Failed to run test '{Test}'", testCase.TestInfo.Id);
            }
        }

        /// <summary>
        /// Precedence is Abort, then Error, then Warning; one abort message outranks
        /// any errors. No messages means Passed.
        /// </summary>
        private static TestOutcome GetTestOutcome(TestResponse testResponse)
        {
            TestOutcome outcome;

            var messages = testResponse.Messages;

            // For example, a response with a Warning and an Error message gives Failed, because
            // the Error check runs before the Warning check.
            if (messages.Any(message => message.Type == TestMessageType.Abort))
            {
                outcome = TestOutcome.Aborted;
            }
            else if (messages.Any(message => message.Type == TestMessageType.Error))
            {
                outcome = TestOutcome.Failed;
            }
            else if (messages.Any(message => message.Type == TestMessageType.Warning))
            {
                outcome = TestOutcome.Warning;
            }
            else
            {
                outcome = TestOutcome.Passed;
            }

            return outcome;
        }
    }
}
