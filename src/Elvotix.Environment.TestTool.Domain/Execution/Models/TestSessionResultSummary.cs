/*
 * Counts a session result's per-outcome totals once, when constructed, so the numbers are a
 * snapshot.
 */
using System;
using System.Linq;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;

namespace Elvotix.Environment.TestTool.Domain.Execution.Models
{
    public sealed class TestSessionResultSummary
    {
        public TestSessionResultSummary(TestSessionResult testSessionResult)
        {
            if (testSessionResult == null)
                throw new ArgumentNullException(nameof(testSessionResult));

            // Each count scans the suite separately; for Passed, Passed, Warning this gives Total
            // 3, Passed 2, Warning 1, Failed 0, Aborted 0, and the four counts add up to Total
            // unless an Outcome holds a value outside the enum.
            Total = testSessionResult.TestSuite.Count;
            Failed = testSessionResult.TestSuite.Count(result => result.Outcome == TestOutcome.Failed);
            Warning = testSessionResult.TestSuite.Count(result => result.Outcome == TestOutcome.Warning);
            Passed = testSessionResult.TestSuite.Count(result => result.Outcome == TestOutcome.Passed);
            Aborted = testSessionResult.TestSuite.Count(result => result.Outcome == TestOutcome.Aborted);
        }

        public int Total { get; }

        public int Failed { get; }

        public int Warning { get; }

        public int Passed { get; }

        public int Aborted { get; }
    }
}
