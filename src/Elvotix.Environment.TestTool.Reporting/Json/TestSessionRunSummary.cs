using Elvotix.Environment.TestTool.Domain.Execution.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Elvotix.Environment.TestTool.Reporting.Json
{
	/// <summary>
	/// Represents the result of a test session.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class TestSessionRunSummary
	{
		/// <summary>
		/// Creates a new instance of <see cref="TestSessionRunSummary"/>.
		/// </summary>
		/// <param name="sessionResult">The <see cref="TestSessionResult"/> instance.</param>
		public TestSessionRunSummary(TestSessionResult sessionResult)
		{
			if (sessionResult == null)
			{
				throw new ArgumentNullException(nameof(sessionResult));
			}

			Session = sessionResult.TestSession.Name;
			// The start time is converted to the local offset of the machine producing the report,
			// matching the Excel "Date time" cell.
			StartTime = sessionResult.StartTime.ToLocalTime();
			Duration = sessionResult.Duration;
			// Details is shared by reference with the session rather than copied.
			Details = sessionResult.TestSession.Details;

			// Each test case result becomes one TestRunSummary in the same order as the session's
			// TestSuite.
			TestSuite = sessionResult
				.TestSuite
				.Select(result => new TestRunSummary(result))
				.ToList();
		}

		/// <summary>
		/// The name of the session.
		/// </summary>
		public string Session { get; set; }

		/// <summary>
		/// The <see cref="DateTimeOffset"/> when the test session started.
		/// </summary>
		public DateTimeOffset? StartTime { get; set; }

		/// <summary>
		/// The duration of the test session.
		/// </summary>
		public TimeSpan? Duration { get; set; }

		/// <summary>
		/// Additional details about the test session.
		/// </summary>
		public TestSessionDetails Details { get; }

		/// <summary>
		/// The results of the test session.
		/// </summary>
		public IList<TestRunSummary> TestSuite { get; }
	}
}
