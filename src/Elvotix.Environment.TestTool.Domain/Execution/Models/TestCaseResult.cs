/*
 * Captures one test case's outcome along with copies of the messages and attachments from a
 * TestResponse. Outcome, start time and duration stay settable so they can be filled in after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Models;

namespace Elvotix.Environment.TestTool.Domain.Execution.Models
{
    public sealed class TestCaseResult
    {
        public TestCaseResult(TestCase testCase, TestResponse testResponse)
        {
            if (testCase == null)
                throw new ArgumentNullException(nameof(testCase));

            if (testResponse == null)
                throw new ArgumentNullException(nameof(testResponse));

            TestCase = testCase;
            // Starts as Warning rather than Passed, so a result whose outcome is never set is
            // counted as a warning by TestSessionResultSummary.
            Outcome = TestOutcome.Warning;
            // ToArray snapshots the response's collections, so later changes to the response do
            // not show up here.
            Messages = testResponse.Messages.ToArray();
            Attachments = testResponse.Attachments.ToArray();
        }

        public TestCase TestCase { get; }

        public TestOutcome Outcome { get; set; }

        public IReadOnlyCollection<TestResultMessage> Messages { get; }

        public IReadOnlyCollection<TestResultAttachment> Attachments { get; }

        public DateTimeOffset StartTime { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
