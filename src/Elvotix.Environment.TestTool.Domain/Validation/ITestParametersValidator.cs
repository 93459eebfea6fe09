namespace Elvotix.Environment.TestTool.Domain.Validation
{
    public interface ITestParametersValidator
    {
        /// <summary>
        /// Checks parameters from outside, apart from ITestParameters.Validate.
        /// </summary>
        ValidationResult Validate(ITestParameters parameters);
    }
}
