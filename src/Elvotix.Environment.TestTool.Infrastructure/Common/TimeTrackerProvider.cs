/*
 * Hands out TimeTracker instances that are already started. Each call returns a new, independent
 * tracker.
 */
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Platform;

namespace Elvotix.Environment.TestTool.Infrastructure.Common
{
    [ExcludeFromCodeCoverage]
    public class TimeTrackerProvider : ITimeTrackerProvider
    {
        private readonly IDateTimeProvider _dateTimeProvider;

        public TimeTrackerProvider(IDateTimeProvider dateTimeProvider)
        {
            // The provider is not null-checked here. A null value makes the TimeTracker
            // constructor throw when StartNew is called.
            _dateTimeProvider = dateTimeProvider;
        }
        
        public ITimeTracker StartNew()
        {
            var timeTracker = new TimeTracker(_dateTimeProvider);
            timeTracker.Start();
            
            return timeTracker;
        }
    }
}
