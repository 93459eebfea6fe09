using FluentValidation;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// Validator for <see cref="CpuParameters"/>.
    /// </summary>
    public class CpuParametersValidator : AbstractValidator<CpuParameters>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CpuParametersValidator"/> class.
        /// </summary>
        public CpuParametersValidator()
        {
            // A value of zero or less would let any machine pass, so the smallest value allowed is
            // 1, which is also the default. "CPUs" is the field name used in the error message.
            RuleFor(parameters => parameters.MinCoresCount)
                .GreaterThanOrEqualTo(1)
                .WithName("CPUs");
        }
    }
}
