using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Execution;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Creates test instances.
    /// </summary>
    public interface ITestFactory
    {
        /// <summary>
        /// Creates an instance of <see cref="ITest"/> for the given <see cref="TestCase"/>.
        /// </summary>
        /// <param name="testCase">Test case for which test instance should be created.</param>
        /// <returns>An instance of <see cref="ITest"/> that can be used run the test.</returns>
        ITest Create(TestCase testCase);
    }
}
