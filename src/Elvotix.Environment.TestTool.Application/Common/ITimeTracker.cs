using System;

namespace Elvotix.Environment.TestTool.Application.Common
{
    /// <summary>
    /// Track elapsed time.
    /// </summary>
    public interface ITimeTracker
    {
        /// <summary>
        /// The moment the tracker was started; Elapsed is measured from Start until Stop.
        /// </summary>
        DateTimeOffset StartTime { get; }

        /// <summary>
        /// Gets elapsed time.
        /// </summary>
        TimeSpan Elapsed { get; }

        /// <summary>
        /// Starts timer.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops tiemr.
        /// </summary>
        void Stop();
    }
}
