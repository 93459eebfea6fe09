namespace Elvotix.Environment.TestTool.Software
{
    using FluentValidation;

    /// <summary>
    ///     Represents a validator of the <see cref="NetCoreVersionParameters" /> instances.
    /// </summary>
    public sealed class NetCoreVersionParametersValidator : AbstractValidator<NetCoreVersionParameters>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NetCoreVersionParametersValidator" /> class.
        /// </summary>
        public NetCoreVersionParametersValidator()
        {
            // NotEmpty fails for a null or empty list. The contents of the versions themselves are
            // not checked.
            RuleFor(parameters => parameters.RequiredVersions)
                .NotEmpty()
                .WithName(".NET Core version(s)")
                .WithMessage("At least one version of .NET Core must be selected.");
        }
    }
}
