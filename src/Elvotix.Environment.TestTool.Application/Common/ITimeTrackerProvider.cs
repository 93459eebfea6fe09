namespace Elvotix.Environment.TestTool.Application.Common
{
    /// <summary>
    /// Provides a capability instantiate <see cref="ITimeTracker"/>.
    /// </summary>
    public interface ITimeTrackerProvider
    {
        /// <summary>
        /// Creates new timer and starts it.
        /// </summary>
        /// <returns>Time tracker that is running.</returns>
        ITimeTracker StartNew();
    }
}
