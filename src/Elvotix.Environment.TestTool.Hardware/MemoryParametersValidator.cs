using FluentValidation;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// Validator for <see cref="MemoryParameters"/>.
    /// </summary>
    public class MemoryParametersValidator : AbstractValidator<MemoryParameters>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryParametersValidator"/> class.
        /// </summary>
        public MemoryParametersValidator()
        {
            // Zero is allowed, and it is also the value used when nothing is set. Negative values
            // are rejected.
            RuleFor(parameters => parameters.MinMemorySize)
                .GreaterThanOrEqualTo(0)
                .WithName("Physical memory size");
        }
    }
}
