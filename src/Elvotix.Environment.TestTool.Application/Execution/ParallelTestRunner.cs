using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Application.Extensions;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Platform.Devices;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Serves operation to run the tests in parallel.
    /// </summary>
    public class ParallelTestRunner : DefaultTestRunner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParallelTestRunner"/> class.
        /// </summary>
        /// <param name="computerInfo">Represents computer hardware information.</param>
        /// <param name="testFactory">Service that creates test instances.</param>
        /// <param name="logger">Service to log messages.</param>
        /// <param name="timeTrackerProvider">Service to track execution time.</param>
        public ParallelTestRunner(IComputerInfo computerInfo, ITestFactory testFactory, ILogger<ParallelTestRunner> logger, ITimeTrackerProvider timeTrackerProvider)
            : base(testFactory, logger, timeTrackerProvider)
        {
            if (computerInfo is null)
            {
                throw new ArgumentNullException(nameof(computerInfo));
            }

            // The default limit comes from the hardware processor count and may be changed through
            // the property before RunAsync is called.
            MaxDegreeOfParallelism = computerInfo.ProcessorsCount;
        }

        /// <summary>
        /// Gets or sets maximum number of concurrent tasks.
        /// </summary>
        public int MaxDegreeOfParallelism { get; set; }

        /// <inheritdoc />
        public override async Task RunAsync(IEnumerable<TestCase> tests, ITestRunRecorder recorder, CancellationToken cancellationToken = default)
        {
            // Cancellation is passed to each test, not to the throttling loop, so queued tests
            // still start and see the token themselves.
            await tests.ParallelForEachAsync(test => RunSingleTestAsync(test, recorder, cancellationToken), MaxDegreeOfParallelism);
        }
    }
}
