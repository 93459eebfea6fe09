/*
 * Pairs a session with its per-case results, sorted by each case's Order, and computes an outcome
 * summary once at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elvotix.Environment.TestTool.Domain.Execution.Models
{
    public class TestSessionResult
    {
        public TestSessionResult(TestSession testSession, IEnumerable<TestCaseResult> testSuite)
        {
            TestSession = testSession ?? throw new ArgumentNullException(nameof(testSession));
            // OrderBy is stable, so results with equal Order keep their input order; a null suite
            // throws before anything is built.
            TestSuite = new List<TestCaseResult>(testSuite?.OrderBy(result => result.TestCase.Order)
                                                           ?? throw new ArgumentNullException(nameof(testSuite)));

            // Must follow the TestSuite assignment because the summary reads it through this;
            // later Outcome changes do not update the counts.
            Summary = new TestSessionResultSummary(this);
        }

        public TestSession TestSession { get; }

        public IReadOnlyCollection<TestCaseResult> TestSuite { get; }

        public DateTimeOffset StartTime { get; set; }

        public TimeSpan Duration { get; set; }

        public TestSessionResultSummary Summary { get; }
    }
}
