namespace Elvotix.Environment.TestTool.Software
{
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Validation;
    using Elvotix.Environment.TestTool.Platform.Hosting;
    using Elvotix.Environment.TestTool.TestUtilities;

    /// <summary>
    ///     Defines the parameters of <see cref="CertificatesTest" />.
    /// </summary>
    public sealed class CertificatesTestParameters : TestParameters
    {
        private string _domainName;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CertificatesTestParameters" /> class.
        /// </summary>
        public CertificatesTestParameters(ISystemEnvironment environment)
        {
            // The default is the machine's full computer name. The user can override it through
            // DomainName, and the new value is still validated.
            DomainName = environment.FullComputerName;
        }

        /// <summary>
        ///     Gets or sets the domain name to verify.
        /// </summary>
        public string DomainName
        {
            get => _domainName;
            set => SetProperty(ref _domainName, value);
        }

        /// <summary>
        ///     Creates the <see cref="ITestParametersValidator" /> instance used to validate the current parameters.
        /// </summary>
        protected override ITestParametersValidator CreateValidator()
        {
            CertificatesTestParametersValidator validator = new CertificatesTestParametersValidator();

            return new TestParametersValidatorFluentAdapter<CertificatesTestParameters>(validator);
        }
    }
}
