using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain.Models;

namespace Elvotix.Environment.TestTool.Domain
{
    /// <summary>
    /// An environment test that the runner creates and executes.
    /// </summary>
    public interface ITest
    {
        Task<TestResponse> ExecuteAsync(CancellationToken cancellationToken = default);
    }
}
