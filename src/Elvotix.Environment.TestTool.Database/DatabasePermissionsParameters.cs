/*
 * Groups the connection settings with a database name and an optional schema for a permissions
 * test. Connection is created in the constructor, so it is non-null by default. Validation of the
 * whole uses DatabasePermissionsParametersValidator, which reapplies the connection rules to the
 * nested object. ValidateCore also validates the nested object itself before the outer rules run.
 */
using FluentValidation;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;

namespace Elvotix.Environment.TestTool.Database
{
    public sealed class DatabasePermissionsParameters : TestParameters
    {
        public const int MaxDatabaseNameLength = 128;
        public const int MaxSchemaNameLength = 128;

        private DatabaseConnectionParameters _connection;
        private string _database;
        private string _schema;

        public DatabasePermissionsParameters()
        {
            Connection = new DatabaseConnectionParameters();
        }

        public DatabaseConnectionParameters Connection
        {
            get => _connection;
            set => SetProperty(ref _connection, value);
        }

        public string Database
        {
            get => _database;
            set => SetProperty(ref _database, value);
        }

        public string Schema
        {
            get => _schema;
            set => SetProperty(ref _schema, value);
        }

        protected override ITestParametersValidator CreateValidator()
        {
            return new TestParametersValidatorFluentAdapter<DatabasePermissionsParameters>(
                new DatabasePermissionsParametersValidator());
        }

        protected override ValidationResult ValidateCore()
        {
            // The nested object carries its own validation state, so it is validated here as well
            // as through the outer rules. The null-conditional skips this step when Connection has
            // been set to null.
            Connection?.Validate(); // Refresh connection validation state

            return base.ValidateCore();
        }
    }
}
