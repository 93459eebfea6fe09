/*
 * Defines the FluentValidation rules for connection parameters. The server name must be non-empty
 * and within its length cap, and the port must be between 0 and 65535. Login and password are
 * always length-capped, and they must also be non-empty when the authentication type needs
 * explicit credentials.
 */
using System;
using FluentValidation;

namespace Elvotix.Environment.TestTool.Database
{
    public sealed class DatabaseConnectionParametersValidator : AbstractValidator<DatabaseConnectionParameters>
    {
        public DatabaseConnectionParametersValidator()
        {
            RuleFor(parameters => parameters.Server)
                .NotEmpty()
                .MaximumLength(DatabaseConnectionParameters.MaxServerNameLength)
                .WithName("Server name");

            RuleFor(parameters => parameters.Port)
                .NotNull()
                .InclusiveBetween(0, DatabaseConnectionParameters.MaxPortValue);

            // When follows NotEmpty and precedes MaximumLength. So only the non-empty check is
            // conditional, and the length cap applies to every authentication type.
            RuleFor(parameters => parameters.UserName)
                .NotEmpty()
                .When(RequiresCredentials)
                .MaximumLength(DatabaseConnectionParameters.MaxUserNameLength)
                .WithName("Login");

            RuleFor(parameters => parameters.Password)
                .NotEmpty()
                .When(RequiresCredentials)
                .MaximumLength(DatabaseConnectionParameters.MaxPasswordLength);
        }

        /// <summary>
        /// Windows is left out because it connects as the current identity. Impersonation needs a
        /// user name and password for the logon.
        /// </summary>
        private static bool RequiresCredentials(DatabaseConnectionParameters parameters)
        {
            return parameters.AuthenticationType == AuthenticationType.SqlServer
                || parameters.AuthenticationType == AuthenticationType.WindowsImpersonation;
        }
    }
}
