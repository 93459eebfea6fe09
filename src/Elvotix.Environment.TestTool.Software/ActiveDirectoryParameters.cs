namespace Elvotix.Environment.TestTool.Software
{
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Validation;
    using Elvotix.Environment.TestTool.TestUtilities;

    /// <summary>
    ///     Defines the parameters of <see cref="ActiveDirectoryTest" />.
    /// </summary>
    public sealed class ActiveDirectoryParameters : TestParameters
    {
        private string _keyTabFile;

        /// <summary>
        ///     Gets or sets the path to the keytab-file to verify.
        /// </summary>
        public string KeyTabFile
        {
            get => _keyTabFile;
            // SetProperty belongs to the TestParameters base class, so assigning through this
            // setter rather than the field keeps any change tracking or notification that the base
            // performs.
            set => SetProperty(ref _keyTabFile, value);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ActiveDirectoryParameters" /> class.
        /// </summary>
        public ActiveDirectoryParameters() { }

        /// <summary>
        ///     Creates the <see cref="ITestParametersValidator" /> instance used to validate the current parameters.
        /// </summary>
        protected override ITestParametersValidator CreateValidator()
        {
            // Each call builds a new FluentValidation validator. The adapter lets the base class
            // consume it through ITestParametersValidator without depending on FluentValidation.
            ActiveDirectoryParametersValidator validator = new ActiveDirectoryParametersValidator();

            return new TestParametersValidatorFluentAdapter<ActiveDirectoryParameters>(validator);
        }
    }
}
