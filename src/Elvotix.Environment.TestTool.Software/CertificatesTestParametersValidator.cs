namespace Elvotix.Environment.TestTool.Software
{
    using FluentValidation;

    /// <summary>
    ///     Represents a validator of the <see cref="CertificatesTestParameters" /> instances.
    /// </summary>
    public class CertificatesTestParametersValidator : AbstractValidator<CertificatesTestParameters>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CertificatesTestParametersValidator" /> class.
        /// </summary>
        public CertificatesTestParametersValidator()
        {
            // Only emptiness is checked here. The format of the name is not validated, so any
            // non-blank string reaches the matching code.
            RuleFor(parameters => parameters.DomainName)
                .NotEmpty()
                .WithName("Domain name");
        }
    }
}
