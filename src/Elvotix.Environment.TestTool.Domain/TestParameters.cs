using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Domain.Validation;

namespace Elvotix.Environment.TestTool.Domain
{
    /// <summary>
    /// Base class of the test parameters. Only the public properties of a subclass are parameter
    /// values: they are bound from and saved to the settings file.
    /// </summary>
    public abstract class TestParameters : BindableBase, ITestParameters
    {
        public ValidationResult Validate() => ValidateCore();

        protected virtual ValidationResult ValidateCore() => CreateValidator().Validate(this);

        protected abstract ITestParametersValidator CreateValidator();
    }
}
