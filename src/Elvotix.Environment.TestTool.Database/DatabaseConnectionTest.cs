/*
 * Checks connectivity to SQL Server by opening a connection built from the parameters and
 * reporting the outcome as test messages. Before opening, it records one informational message
 * with the server, the authentication type and the login to be presented. Windows reports the
 * current identity. Impersonation splits an optional domain prefix off the user name, logs on
 * through the identity service and opens inside that identity. SQL Server login reports the
 * configured user name. Failures other than cancellation become an error message carrying the
 * exception text, and exceptions that IsCancelledException accepts propagate unreported.
 */
using System;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Microsoft.Data.SqlClient;

namespace Elvotix.Environment.TestTool.Database
{
    [TestInfo("Database connectivity")]
    public sealed class DatabaseConnectionTest : ParameterizedTestBase<DatabaseConnectionParameters>
    {
        private readonly IIdentityService _identityService;

        /// <summary>
        /// Uses the concrete IdentityService. The other constructor lets a caller supply any
        /// IIdentityService, such as a stub.
        /// </summary>
        public DatabaseConnectionTest()
            : this(new IdentityService())
        {
        }

        public DatabaseConnectionTest(IIdentityService identityService)
        {
            _identityService = identityService ?? throw new ArgumentNullException(nameof(identityService));
        }

        protected override async Task ExecuteAsync(DatabaseConnectionParameters parameters, CancellationToken cancellationToken = default)
        {
            SqlConnectionStringBuilder connectionString = parameters.ToConnectionString();

            StringBuilder message = new StringBuilder()
                .AppendLine($"Server: {connectionString.DataSource}")
                .AppendLine($"Authentication: {parameters.AuthenticationType.Humanize()}");

            try
            {
                // await using disposes the connection on every exit from the try, including after
                // a failed open or logon.
                await using var connection = new SqlConnection(connectionString.ConnectionString);

                switch (parameters.AuthenticationType)
                {
                    case AuthenticationType.Windows:
                        WindowsIdentity currentIdentity = _identityService.Current;
                        message.Append($"Login: {currentIdentity.Name}");
                        AddInformationalMessage(message.ToString(), "Connection parameters");

                        await connection.OpenAsync(cancellationToken);
                        break;

                    case AuthenticationType.WindowsImpersonation:
                        string domain = string.Empty;

                        string userName = parameters.UserName;
                        // Example: "DOM\tester" gives index 3, domain "DOM" and user "tester".
                        // With no backslash, or one at position 0, the domain stays empty and the
                        // whole string is passed as the user name.
                        int index = userName.IndexOf(@"\", StringComparison.Ordinal);

                        if (index > 0)
                        {
                            domain = userName.Substring(0, index);
                            userName = userName.Substring(index + 1);
                        }

                        WindowsIdentity impersonationIdentity;
                        try
                        {
                            impersonationIdentity = _identityService.LogonUser(domain, userName, parameters.Password);

                            message.Append($"Login: {impersonationIdentity.Name}");
                            AddInformationalMessage(message.ToString(), "Connection parameters");
                        }
                        catch (Exception)
                        {
                            // When logon fails, the login as typed is still reported alongside the
                            // server and authentication before rethrowing. The outer handler then
                            // adds the failure as an error after those parameters.
                            message.Append($"Login: {parameters.UserName}");
                            AddInformationalMessage(message.ToString(), "Connection parameters");

                            throw;
                        }

                        // The open must run inside the impersonated context so integrated security
                        // presents the impersonated account rather than the process account. The
                        // identity and its token are released once it has run.
                        using (impersonationIdentity)
                        {
                            await _identityService.RunImpersonatedAsync(impersonationIdentity, () => connection.OpenAsync(cancellationToken));
                        }

                        break;

                    case AuthenticationType.SqlServer:
                        message.Append($"Login: {parameters.UserName}");
                        AddInformationalMessage(message.ToString(), "Connection parameters");

                        await connection.OpenAsync(cancellationToken);
                        break;
                }

                AddSuccessMessage($"Connection to server '{connectionString.DataSource}' succeeded.");
            }
            catch (Exception ex) when (!IsCancelledException(ex))
            {
                // The when filter sends only non-cancellation exceptions here. The error joins the
                // summary line and the exception message with a newline.
                string summaryMessage = $"Failed to connect to server '{connectionString.DataSource}'.";
                AddErrorMessage(summaryMessage + System.Environment.NewLine + ex.Message);
            }
        }
    }
}
