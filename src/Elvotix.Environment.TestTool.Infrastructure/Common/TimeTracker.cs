/*
 * Tracks a timed run. StartTime records the wall-clock start from the date-time provider, and
 * Elapsed measures the duration with a Stopwatch.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Platform;

namespace Elvotix.Environment.TestTool.Infrastructure.Common
{
    [ExcludeFromCodeCoverage]
    internal sealed class TimeTracker : ITimeTracker
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly Stopwatch         _stopwatch;

        public TimeTracker(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
            _stopwatch        = new Stopwatch();
        }

        public DateTimeOffset StartTime { get; private set; }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public void Start()
        {
            // If Start is called again, StartTime is overwritten, but the stopwatch is not reset.
            // A stopped stopwatch resumes and adds to its earlier time.
            StartTime = _dateTimeProvider.UtcNow();
            _stopwatch.Start();
        }

        public void Stop()
        {
            // Stop freezes Elapsed. StartTime stays as it was.
            _stopwatch.Stop();
        }
    }
}
