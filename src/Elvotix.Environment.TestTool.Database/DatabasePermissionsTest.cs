/*
 * Checks what a SQL Server login may do in a database by really doing it: it opens one connection
 * from the parameters, optionally under another Windows user's token, hands that open connection
 * to SMO to find the database and list the login's server and database roles, and then creates
 * throwaway schema, table and stored procedure objects, exercises them with plain commands on the
 * same connection, and drops them again. Each permission is held as a bool? where true is
 * "Allowed", false is "Not Allowed" and null means the check never ran. The three checks run in a
 * fixed order and each adds its own message. Connection and SMO failures are turned into error
 * messages instead of being thrown.
 */
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Elvotix.Environment.TestTool.Domain.Enums;
using Humanizer;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Database
{
    using Database = Microsoft.SqlServer.Management.Smo.Database;

    /// <summary>
    ///     A test to check the permissions granted to the user for the database.
    /// </summary>
    [TestInfo("Database permissions")]
    public sealed class DatabasePermissionsTest : ParameterizedTestBase<DatabasePermissionsParameters>
    {
        /// <summary>
        /// Only used on the impersonation path, to log the other user on and open the connection
        /// under that identity.
        /// </summary>
        private readonly IIdentityService _identityService;
        private readonly ILogger<DatabasePermissionsTest> _logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DatabasePermissionsTest" /> class.
        /// </summary>
        /// <param name="logger">The logger for the database environment.</param>
        public DatabasePermissionsTest(ILogger<DatabasePermissionsTest> logger)
            : this(new IdentityService(), logger)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DatabasePermissionsTest" /> class.
        /// </summary>
        /// <param name="identityService">The identity service.</param>
        /// <param name="logger">The logger for the database environment.</param>
        public DatabasePermissionsTest(IIdentityService identityService, ILogger<DatabasePermissionsTest> logger)
        {
            // Both dependencies are required; a null one fails at construction rather than in the
            // middle of a test run.
            _identityService = identityService ?? throw new ArgumentNullException(nameof(identityService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        ///     Executes the specified test.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        protected override async Task ExecuteAsync(DatabasePermissionsParameters parameters,
            CancellationToken cancellationToken = default)
        {

            // Built outside the try so the general catch can still name the server's DataSource in
            // its error message.
            SqlConnectionStringBuilder connectionString = parameters.Connection.ToConnectionString();

            try
            {
                // Disposed when the try block ends, which is after all permission checks, since
                // every check reuses this connection.
                await using var connection = new SqlConnection(connectionString.ConnectionString);

                // Windows and SQL Server authentication open directly with what the connection
                // string already carries; only impersonation needs the separate logon below.
                switch (parameters.Connection.AuthenticationType)
                {
                    case AuthenticationType.Windows:
                    case AuthenticationType.SqlServer:
                        await connection.OpenAsync(cancellationToken);
                        break;
                    case AuthenticationType.WindowsImpersonation:
                        // Defaults to an empty domain when the user name carries none.
                        var userDomain = string.Empty;
                        var userName = parameters.Connection.UserName;
                        var pos = userName.IndexOf("\\", StringComparison.Ordinal);
                        if (pos > 0)
                        {
                            userDomain = userName.Substring(0, pos);
                            userName = userName.Substring(pos + 1);
                        }
                        // Logs the other user on with the split name and the configured password,
                        // giving the identity whose token the open will run under.
                        var identity = _identityService.LogonUser(userDomain, userName, parameters.Connection.Password);

                        // Only the open runs under the other user's token; the SMO calls and test
                        // commands that follow run on the connection it opened. The identity and
                        // its token are released once it has run.
                        using (identity)
                        {
                            await _identityService.RunImpersonatedAsync(identity,
                                () => connection.OpenAsync(cancellationToken));
                        }
                        break;
                }

                // SMO is given the already opened connection, so its lookups and object creation
                // run with the same credentials the test is checking.
                var serverConnection = new ServerConnection(connection);
                var server = new Server(serverConnection);

                // A null database name is looked up as an empty string; when no database matches,
                // only a warning is added and no permission check runs.
                var database = server.Databases[parameters.Database ?? string.Empty];
                if (database == null)
                {
                    AddWarningMessage($"Cannot find the database with name '{parameters.Database}'.");
                    return;
                }

                // A database that exists but can't be reached also ends the test with a warning
                // instead of an error.
                if (!database.IsAccessible)
                {
                    AddWarningMessage($"The database '{database.Name}' is not accessible.");
                    return;
                }

                // Looks the login up by the name the connection is really authenticated as. When
                // the server returns no such login, role listing is skipped but the permission
                // checks still run.
                var login = server.Logins[serverConnection.TrueLogin];
                if (login != null)
                {
                    DisplayServerRoles(login);
                    DisplayDatabaseRoles(database, login);
                }

                // A null, empty or whitespace schema falls back to "dbo"; for example "  " becomes
                // "dbo".
                var schemaName = !String.IsNullOrWhiteSpace(parameters.Schema)
                    ? parameters.Schema
                    : "dbo";
                // The empty-string fallback only satisfies the nullable type, since schemaName is
                // never null here.
                var schema = FindSchemaByName(database, schemaName ?? string.Empty);
                // The test goes on after this warning; a null schema makes each check below report
                // "Can't check" and count as failed.
                if (schema == null)
                {
                    AddWarningMessage($"Cannot find the schema you specified.");
                }

                // The checks run one after another in this order, each adding its own message, so
                // one area's failure doesn't hide the others.
                await CheckSchemaPermissionsAsync(database, schema);
                await CheckTablePermissionsAsync(connection, database, schema, cancellationToken);
                await CheckStoredProcedurePermissionsAsync(connection, database, schema, cancellationToken);
            }
            catch (ConnectionException connectionException)
            {
                // SMO connection failures are reported with their own message only.
                AddErrorMessage(connectionException.Message);
                return;
            }
            catch (SqlServerManagementException sqlServerManagementException)
            {
                AddErrorMessage(sqlServerManagementException.Message);
                return;
            }
            catch (Exception ex) when (!IsCancelledException(ex))
            {
                var errorMessage = $"Failed to connect to server '{connectionString.DataSource}'.";
                AddErrorMessage($"{errorMessage}{System.Environment.NewLine}{ex.Message}");
                return;
            }
        }

        /// <summary>
        /// Lists the server-level roles the login belongs to, sorted and one per line, or says it
        /// belongs to none.
        /// </summary>
        private void DisplayServerRoles(Login login)
        {
            var roles = login.ListMembers();
            if (roles.Count > 0)
            {
                // The roles come as untyped items and are cast to strings, sorted, and each
                // prefixed with " - ", so roles "sysadmin" and "dbcreator" become " - dbcreator"
                // and " - sysadmin" on two lines.
                var output = new StringBuilder()
                    .AppendLine($"The user '{login.Name}' belongs the following Server-level role(s):")
                    .Append(string.Join(System.Environment.NewLine, roles.Cast<string>()
                        .OrderBy(role => role)
                        .Select(role => $" - {role}")));
                AddInformationalMessage(output.ToString());
            }
            else
            {
                AddInformationalMessage($"The user '{login.Name}' does not belong to any Server-level role.");
            }
        }

        /// <summary>
        /// Finds the database user the login maps to and lists that user's database roles in the
        /// same format as server roles.
        /// </summary>
        private void DisplayDatabaseRoles(Database database, Login login)
        {
            try
            {
                var databaseUser = login.GetDatabaseUser(database.Name);
                var user = database.Users[databaseUser];
                // When the login has no matching user in this database, user is null and the "does
                // not belong" message is shown instead.
                var roles = user?.EnumRoles();
                if (roles != null && roles.Count > 0)
                {
                    var output = new StringBuilder()
                        .AppendLine($"The user '{user.Name}' belongs the following Database-level role(s):")
                        .Append(string.Join(System.Environment.NewLine, roles.Cast<string>()
                            .OrderBy(role => role)
                            .Select(role => $" - {role}")));
                    AddInformationalMessage(output.ToString());
                }
                else
                {
                    AddInformationalMessage($"The user '{login.Name}' does not belong to any Database-level role.");
                }
            }
            catch (SqlServerManagementException ex)
            {
                // An SMO failure here is only logged, so the permission checks still run and the
                // report just lacks database roles.
                _logger.LogWarning(ex, "Failed to check Database-level roles for '{Database}'", database.Name);
            }
        }

        /// <summary>
        /// Turns the three-state result into text: true gives "Allowed", null gives "Can't check",
        /// false gives "Not Allowed"; for example ("Select", null) gives "Select: Can't check".
        /// </summary>
        private static string DisplayPermission(string permissionName, bool? check)
        {
            return $"{permissionName}: {(check == true ? "Allowed" : !check.HasValue ? "Can't check" : "Not Allowed")}";
        }

        /// <summary>
        /// Any exception from the lookup is swallowed and given back as null, the same as a schema
        /// that isn't there.
        /// </summary>
        private static Schema? FindSchemaByName(Database database, string schemaName)
        {
            try
            {
                return database.Schemas[schemaName];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds an in-memory schema under a name not yet used in the database; nothing is created
        /// on the server until Create is called.
        /// </summary>
        private static Schema GetTestSchema(Database database)
        {
            string GenerateTestSchemaName()
            {
                string testSchemaName;
                do
                {
                    // Draws random suffixes, such as test_schema_12345, until the database has no
                    // schema of that name.
                    var randomSeed = new Random().Next();
                    testSchemaName = $"test_schema_{randomSeed}";
                } while (database.Schemas.Contains(testSchemaName));

                return testSchemaName;
            }

            return new Schema(database, GenerateTestSchemaName());
        }

        /// <summary>
        /// Creating a schema is the only thing checked here; the work is synchronous and a finished
        /// task is returned to match the other checks.
        /// </summary>
        private Task CheckSchemaPermissionsAsync(Database database, Schema? schema)
        {
            bool? canCreate = null;
            if (schema != null)
            {
                Schema? testSchema = null;
                try
                {
                    testSchema = GetTestSchema(database);
                    testSchema.Create();

                    canCreate = true;
                }
                catch (SqlServerManagementException ex)
                {
                    // Only SMO failures count as "Not Allowed"; any other exception leaves this
                    // method and reaches the catches in ExecuteAsync.
                    canCreate = false;
                    _logger.LogWarning(ex, "Creation of schema failed.");
                }
                finally
                {
                    // Runs even after a failed create, so a partly created schema is not left
                    // behind; testSchema stays null if building it threw.
                    testSchema?.DropIfExists();
                }
            }

            // Anything but true, including the null of a missing schema, is reported as an error
            // under "Schema permissions".
            AddMessage(canCreate == true ? TestMessageType.Success : TestMessageType.Error, DisplayPermission("Create", canCreate), nameof(Schema) + " permissions");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds an in-memory table with an identity Id starting at 1 and stepping by 1, plus an
        /// NVarChar(10) Value column, in the given schema.
        /// </summary>
        private static Table GetTestTable(Database database, Schema schema)
        {
            string GenerateTestTableName()
            {
                string testTableName;
                do
                {
                    var randomSeed = new Random().Next();
                    testTableName = $"test_table_{randomSeed}";
                } while (database.Tables.Contains(testTableName));

                return testTableName;
            }

            var table = new Table(database, GenerateTestTableName(), schema.Name);

            var column = new Column(table, "Id", DataType.Int)
            {
                Identity = true,
                IdentitySeed = 1,
                IdentityIncrement = 1
            };
            table.Columns.Add(column);

            // The inserted 'Test1' and updated 'Test2' values both fit within the 10 characters of
            // this column.
            var stringColumn = new Column(table, "Value", DataType.NVarChar(10));
            table.Columns.Add(stringColumn);

            return table;
        }

        private async Task CheckTablePermissionsAsync(SqlConnection connection, Database database, Schema? schema,
            CancellationToken cancellationToken)
        {
            bool? canCreate = null;
            bool? canSelect = null;
            bool? canInsert = null;
            bool? canUpdate = null;
            bool? canDelete = null;

            if (schema != null)
            {
                Table? table = null;
                try
                {
                    table = GetTestTable(database, schema);
                    // The table's string form is taken before Create and used as the identifier in
                    // the SQL text of each check.
                    var tableName = table.ToString();
                    table.Create();

                    canCreate = true;
                    // The order matters: select runs on the empty table, insert adds a row, update
                    // changes it and delete removes it. Each check catches its own SqlException
                    // and gives false, so one refused command doesn't stop the rest.
                    canSelect = await CheckTableSelectPermissions(connection, tableName!, cancellationToken);
                    canInsert = await CheckTableInsertPermissions(connection, tableName!, cancellationToken);
                    canUpdate = await CheckTableUpdatePermissions(connection, tableName!, cancellationToken);
                    canDelete = await CheckTableDeletePermissions(connection, tableName!, cancellationToken);
                }
                catch (SqlServerManagementException ex)
                {
                    // Reached when Create fails; select, insert, update and delete then stay null
                    // and show "Can't check".
                    canCreate = false;
                    _logger.LogWarning(ex, "Creation of table failed.");
                }
                finally
                {
                    // Drops the test table whatever happened above, including after a refused
                    // command.
                    table?.DropIfExists();
                }
            }

            var output = new StringBuilder()
                .AppendLine(DisplayPermission("Create", canCreate))
                .AppendLine(DisplayPermission("Select", canSelect))
                .AppendLine(DisplayPermission("Insert", canInsert))
                .AppendLine(DisplayPermission("Update", canUpdate))
                .Append(DisplayPermission("Delete", canDelete));

            // The table check passes only when all five results are true; any false or null makes
            // it an error.
            var passed = canCreate == true
                              && canSelect == true
                              && canInsert == true
                              && canUpdate == true
                              && canDelete == true;
            AddMessage(passed ? TestMessageType.Success : TestMessageType.Error, output.ToString(), nameof(Table) + " permissions");
        }

        private async Task<bool> CheckTableSelectPermissions(SqlConnection connection, string tableName,
            CancellationToken cancellationToken)
        {
            // Stays false unless the query finishes; the count it returns is not used.
            var canRead = false;
            try
            {
                await using var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = $"SELECT COUNT(*) FROM {tableName}";
                await sqlCommand.ExecuteScalarAsync(cancellationToken);
                canRead = true;
            }
            catch (SqlException ex)
            {
                // Only SQL errors are caught and logged; any other exception leaves this method.
                _logger.LogWarning(ex, "Select from '{Table}' failed.", tableName);
            }

            return canRead;
        }

        private async Task<bool> CheckTableInsertPermissions(SqlConnection connection, string tableName,
            CancellationToken cancellationToken)
        {
            // Stays false unless the insert finishes without a SQL error.
            var canWrite = false;
            try
            {
                await using var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // The identity column fills Id, so only Value is written.
                sqlCommand.CommandText = $"INSERT INTO {tableName} ([Value]) VALUES ('Test1')";
                await sqlCommand.ExecuteNonQueryAsync(cancellationToken);
                canWrite = true;
            }
            catch (SqlException ex)
            {
                _logger.LogWarning(ex, "Insert into '{Table}' failed.", tableName);
            }

            return canWrite;
        }

        private async Task<bool> CheckTableUpdatePermissions(SqlConnection connection, string tableName,
            CancellationToken cancellationToken)
        {
            // Stays false unless the update finishes without a SQL error.
            var canUpdate = false;
            try
            {
                await using var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // Has no WHERE clause, so it touches every row; with no rows it still succeeds and
                // counts as allowed.
                sqlCommand.CommandText = $"UPDATE {tableName} SET [Value] = 'Test2'";
                await sqlCommand.ExecuteNonQueryAsync(cancellationToken);
                canUpdate = true;
            }
            catch (SqlException ex)
            {
                _logger.LogWarning(ex, "Update '{Table}' failed.", tableName);
            }

            return canUpdate;
        }

        private async Task<bool> CheckTableDeletePermissions(SqlConnection connection, string tableName,
            CancellationToken cancellationToken)
        {
            // Stays false unless the delete finishes without a SQL error.
            var canDelete = false;
            try
            {
                await using var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // Empties the table, undoing the insert before the table is dropped.
                sqlCommand.CommandText = $"DELETE FROM {tableName}";
                await sqlCommand.ExecuteNonQueryAsync(cancellationToken);
                canDelete = true;
            }
            catch (SqlException ex)
            {
                _logger.LogWarning(ex, "Delete from '{Table}' failed.", tableName);
            }

            return canDelete;
        }

        /// <summary>
        /// Builds an in-memory stored procedure in the given schema whose body only runs SELECT 1,
        /// so running it needs execute rights and touches no data.
        /// </summary>
        private static StoredProcedure GetTestStoredProcedure(Database database, Schema schema)
        {
            string GenerateTestStoredProcedureName()
            {
                string testStoredProcedureName;
                do
                {
                    var randomSeed = new Random().Next();
                    testStoredProcedureName = $"test_stored_procedure_{randomSeed}";
                } while (database.StoredProcedures.Contains(testStoredProcedureName));

                return testStoredProcedureName;
            }

            // With TextMode false, SMO builds the procedure header from these properties and uses
            // TextBody as the body.
            return new StoredProcedure(database, GenerateTestStoredProcedureName(), schema.Name)
            {
                TextMode = false,
                TextBody = "SELECT 1"
            };
        }

        private async Task CheckStoredProcedurePermissionsAsync(
            SqlConnection connection,
            Database database,
            Schema? schema,
            CancellationToken cancellationToken)
        {
            bool? canCreate = null;
            bool? canExecute = null;

            if (schema != null)
            {
                StoredProcedure? storedProcedure = null;
                try
                {
                    storedProcedure = GetTestStoredProcedure(database, schema);
                    // The name is taken before Create and passed on as the command text for the
                    // execute check.
                    var storedProcedureName = storedProcedure.ToString();
                    storedProcedure.Create();

                    canCreate = true;
                    // Execution is only tried once creation succeeded; otherwise it stays null and
                    // shows "Can't check".
                    canExecute = await CheckStoredProcedureExecutePermissions(connection, storedProcedureName!, cancellationToken);
                }
                catch (SqlServerManagementException ex)
                {
                    canCreate = false;
                    _logger.LogWarning(ex, "Creation of stored procedure failed.");
                }
                finally
                {
                    // Drops the test procedure whatever happened above, including after a failed
                    // execution.
                    storedProcedure?.DropIfExists();
                }
            }

            var output = new StringBuilder()
                .AppendLine(DisplayPermission("Create", canCreate))
                .Append(DisplayPermission("Execute", canExecute));

            // Both create and execute must be true for the check to pass.
            var passed = canCreate == true && canExecute == true;
            AddMessage(passed ? TestMessageType.Success : TestMessageType.Error, output.ToString(),
                nameof(StoredProcedure).Humanize(LetterCasing.Title) + " permissions");
        }

        private async Task<bool> CheckStoredProcedureExecutePermissions(
            SqlConnection connection, 
            string storedProcedureName,
            CancellationToken cancellationToken)
        {
            // Stays false unless the call finishes without a SQL error.
            var canExecute = false;
            try
            {
                await using var sqlCommand = connection.CreateCommand();
                // The command runs the procedure by name instead of as SQL text, calling it with
                // no parameters.
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.CommandText = storedProcedureName;
                await sqlCommand.ExecuteScalarAsync(cancellationToken);
                canExecute = true;
            }
            catch (SqlException ex)
            {
                _logger.LogWarning(ex, "Execution of stored procedure '{StoredProcedure}' failed.", storedProcedureName);
            }

            return canExecute;
        }
    }
}
