using Elvotix.Environment.TestTool.Domain;

namespace Elvotix.Environment.TestTool.Application.Parameters
{
    /// <summary>
    /// Provides a change tracker for <see cref="ITestParameters"/>.
    /// </summary>
    public interface ITestParametersChangeTrackerProvider
    {
        /// <summary>
        /// Creates a new change tracker for <paramref name="testParameters"/>.
        /// </summary>
        /// <param name="testParameters">Test parameters to track.</param>
        /// <returns>Instance of <see cref="ITestParametersChangeTracker"/> that tracks changes in <paramref name="testParameters"/>.</returns>
        ITestParametersChangeTracker Track(ITestParameters testParameters);
    }
}
