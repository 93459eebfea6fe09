/*
 * Holds the settings for reaching a SQL Server instance and turns them into a
 * SqlConnectionStringBuilder. Every property setter goes through the inherited SetProperty, and
 * CreateValidator wraps DatabaseConnectionParametersValidator in the fluent adapter to check them.
 * A new instance starts with port 1433, so DataSource is usable before the port is set. The
 * authentication type decides whether the builder carries a user name and password or asks for
 * integrated security.
 */
using FluentValidation;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;
using Microsoft.Data.SqlClient;

namespace Elvotix.Environment.TestTool.Database
{
    public sealed class DatabaseConnectionParameters : TestParameters
    {
        public const int MaxServerNameLength = 122;
        public const int MaxPortValue = 65535;
        public const int MaxUserNameLength = 128;
        public const int MaxPasswordLength = 128;

        private string _server;
        private int _port;
        private AuthenticationType _authenticationType;
        private string _userName;
        private string _password;

        public DatabaseConnectionParameters()
        {
            // 1433 is the standard SQL Server port. It ends up in DataSource as "server,1433"
            // unless it is changed.
            Port = 1433;
        }

        public string Server
        {
            get => _server;
            set => SetProperty(ref _server, value);
        }

        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        public AuthenticationType AuthenticationType
        {
            get => _authenticationType;
            set => SetProperty(ref _authenticationType, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Returns this connection as a SqlConnectionStringBuilder
        /// </summary>
        public SqlConnectionStringBuilder ToConnectionString()
        {
            // DataSource uses the "server,port" form, e.g. Server "db01" and Port 1433 give
            // "db01,1433".
            SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder
            {
                DataSource = $"{Server},{Port}"
            };

            // Only SqlServer puts credentials into the connection string. Every other type,
            // including Windows and WindowsImpersonation, takes integrated security. For
            // impersonation, the stored user name and password are used for the Windows logon in
            // DatabaseConnectionTest instead.
            if (AuthenticationType == AuthenticationType.SqlServer)
            {
                connectionString.UserID = UserName;
                connectionString.Password = Password;
            }
            else
            {
                connectionString.IntegratedSecurity = true;
            }

            return connectionString;
        }

        protected override ITestParametersValidator CreateValidator()
        {
            return new TestParametersValidatorFluentAdapter<DatabaseConnectionParameters>(
                new DatabaseConnectionParametersValidator());
        }
    }
}
