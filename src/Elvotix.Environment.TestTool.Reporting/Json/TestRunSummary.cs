using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Domain.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Elvotix.Environment.TestTool.Reporting.Json
{
	/// <summary>
	/// Represents the result of a single test case.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class TestRunSummary
	{
		/// <summary>
		/// Creates a new instance of <see cref="TestRunSummary"/>.
		/// </summary>
		public TestRunSummary()
		{
			// Messages has no setter, so the parameterless constructor must create the list for
			// deserialization and callers to add to.
			Messages = new List<TestResultMessage>();
		}

		/// <summary>
		/// Creates a new instance of <see cref="TestRunSummary"/>.
		/// </summary>
		/// <param name="testResult">The <see cref="TestCaseResult"/> instance.</param>
		public TestRunSummary(TestCaseResult testResult)
		{
			if (testResult == null)
			{
				throw new ArgumentNullException(nameof(testResult));
			}

			// Throws if TestCase or TestInfo is null; only the top-level argument is checked.
			Id = testResult.TestCase.TestInfo.Id;
			Outcome = testResult.Outcome;
			StartTime = testResult.StartTime;
			Duration = testResult.Duration;
			// The messages are copied into a new list, so later changes to the source result do
			// not alter this summary.
			Messages = new List<TestResultMessage>(testResult.Messages);
		}

		/// <summary>
		/// The identifier of the test.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The outcome of the test.
		/// </summary>
		public TestOutcome Outcome { get; set; }

		/// <summary>
		/// The <see cref="DateTimeOffset"/> when the test started.
		/// </summary>
		public DateTimeOffset? StartTime { get; set; }

		/// <summary>
		/// The duration of the test.
		/// </summary>
		public TimeSpan? Duration { get; set; }

		/// <summary>
		/// The messages reported by the test.
		/// </summary>
		public IList<TestResultMessage> Messages { get; }
	}
}
