namespace Elvotix.Environment.TestTool.Software
{
    using System.IO;
    using FluentValidation;

    /// <summary>
    ///     Provides the functionality to validate the instances of type <see cref="ActiveDirectoryParameters" />.
    /// </summary>
    public sealed class ActiveDirectoryParametersValidator : AbstractValidator<ActiveDirectoryParameters>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ActiveDirectoryParametersValidator" /> class.
        /// </summary>
        public ActiveDirectoryParametersValidator()
        {
            // NotEmpty runs first, so null, empty and whitespace-only paths fail with the "Keytab
            // file" name. File.Exists is checked on the value as given, relative paths included,
            // when validation runs.
            RuleFor(parameters => parameters.KeyTabFile).NotEmpty()
                                                        .WithName("Keytab file")
                                                        .Must(File.Exists)
                                                        .WithMessage("The Keytab file does not exist.");
        }
    }
}
