using Elvotix.Environment.TestTool.Domain.Validation;

namespace Elvotix.Environment.TestTool.Domain
{
    /// <summary>
    /// Parameters of a parameterized test check their own values.
    /// </summary>
    public interface ITestParameters
    {
        ValidationResult Validate();
    }
}
