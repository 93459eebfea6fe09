using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Application.Discovery
{
    /// <summary>
    /// Discovers tests based on <see cref="TestDiscoveryRequest"/>.
    /// </summary>
    public interface ITestDiscoverer
    {
        /// <summary>
        /// Run test discovery.
        /// </summary>
        /// <param name="request">Test discovery request.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The result of test discovery.</returns>
        Task<TestDiscoveryResult> DiscoverAsync(TestDiscoveryRequest request, CancellationToken cancellationToken = default);
    }
}
