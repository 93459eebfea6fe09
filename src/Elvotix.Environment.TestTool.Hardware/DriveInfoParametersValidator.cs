using FluentValidation;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// Validator for <see cref="DriveInfoParameters"/>.
    /// </summary>
    public class DriveInfoParametersValidator : AbstractValidator<DriveInfoParameters>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveInfoParametersValidator"/> class.
        /// </summary>
        public DriveInfoParametersValidator()
        {
            // Zero is allowed and means no minimum. Negative values are rejected, because the byte
            // size built from them would be negative.
            RuleFor(parameters => parameters.MinFreeSize)
                .GreaterThanOrEqualTo(0)
                .WithName("Local drives free size");

            // The names given with WithName appear in validation messages, so they need to stay
            // readable for the user.
            RuleFor(parameters => parameters.MinSystemDriveSize)
                .GreaterThanOrEqualTo(0)
                .WithName("System drive size");
        }
    }
}
