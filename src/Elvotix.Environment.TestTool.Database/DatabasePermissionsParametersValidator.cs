/*
 * Validates permissions parameters by running the connection rules on the nested Connection and
 * requiring a database name of at most 128 characters. The schema is only length-capped, so it may
 * be left empty.
 */
using FluentValidation;

namespace Elvotix.Environment.TestTool.Database
{
    public sealed class DatabasePermissionsParametersValidator : AbstractValidator<DatabasePermissionsParameters>
    {
        public DatabasePermissionsParametersValidator()
        {
            // SetValidator runs the child rules only on a non-null Connection, so a null
            // Connection passes this rule.
            RuleFor(parameters => parameters.Connection)
                .SetValidator(new DatabaseConnectionParametersValidator());

            RuleFor(parameters => parameters.Database)
                .NotEmpty()
                .MaximumLength(DatabasePermissionsParameters.MaxDatabaseNameLength)
                .WithName("Database");

            RuleFor(parameters => parameters.Schema)
                .MaximumLength(DatabasePermissionsParameters.MaxSchemaNameLength)
                .WithName("Schema");
        }
    }
}
