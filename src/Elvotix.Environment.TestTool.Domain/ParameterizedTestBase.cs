using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Domain
{
    /// <summary>
    /// Base class of the tests that run with parameters.
    /// </summary>
    public abstract class ParameterizedTestBase<TParameters> : TestBase, IParameterizedTest<TParameters>
        where TParameters : ITestParameters
    {
        public TParameters Parameters { get; set; }

        /// <summary>
        /// Sealed, so every run gets the Parameters property as it stands at execution, which is
        /// null if never set.
        /// </summary>
        protected sealed override Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            return ExecuteAsync(Parameters, cancellationToken);
        }

        protected abstract Task ExecuteAsync(TParameters parameters, CancellationToken cancellationToken = default);
    }
}
