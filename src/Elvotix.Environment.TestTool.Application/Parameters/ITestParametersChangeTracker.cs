using Elvotix.Environment.TestTool.Domain;

namespace Elvotix.Environment.TestTool.Application.Parameters
{
    /// <summary>
    /// Markes test parameters as dirty or clean.
    /// </summary>
    public interface ITestParametersChangeTracker
    {
        /// <summary>
        /// Gets tracked test parameters.
        /// </summary>
        ITestParameters TestParameters { get; }

        /// <summary>
        /// Marks current state the test parameters as clean.
        /// </summary>
        void AcceptChanges();

        /// <summary>
        /// Marks current state the test parameters as dirty.
        /// </summary>
        void RejectChanges();
    }
}
