/*
 * Covers the database connection and permissions tests: discovery with their configured values,
 * and errors reported when no server answers or a logon fails. It also covers how the connection
 * string carries credentials for each authentication type, and the length and range limits of the
 * parameters. Cases run either through a host against localhost or directly as ITest instances
 * built with NoWindowsIdentityService, whose members throw PlatformNotSupportedException with one
 * fixed message. Connection builds localhost parameters with a chosen port and default
 * credentials. ClosedPort yields a released loopback port so connections are refused.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Database;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Elvotix.Environment.TestTool.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public async Task Database_tests_are_discovered_with_their_settings_and_fail_without_a_server()
        {
            using var host = TestHost.Create();
            var testCases = await host.DiscoverAsync();
            var connectionCase = testCases.Find<DatabaseConnectionTest>();
            var permissionsCase = testCases.Find<DatabasePermissionsTest>();
            var permissionsParameters = (DatabasePermissionsParameters) permissionsCase.Parameters;

            // These values come from the discovered settings and show that the nested Connection
            // object is bound too.
            Assert.Equal("localhost", ((DatabaseConnectionParameters) connectionCase.Parameters).Server);
            Assert.Equal(1433, permissionsParameters.Connection.Port);
            Assert.Equal("master", permissionsParameters.Database);

            var result = await host.RunAsync(new[] { connectionCase, permissionsCase });

            // Outside Windows the tests cannot get the current Windows identity, so creating them fails.
            var expected = OperatingSystem.IsWindows() ? "Failed to connect to server 'localhost,1433'." : "Failed to initialize test";
            Assert.All(result.TestSuite, testResult =>
            {
                Assert.Equal(TestOutcome.Failed, testResult.Outcome);
                // Contains rather than a fixed index: the error only has to be somewhere among the
                // messages.
                Assert.Contains(testResult.Messages, message => message.Type == TestMessageType.Error && message.Text.StartsWith(expected));
            });
        }

        [Fact]
        public async Task Unreachable_server_and_failed_logon_are_reported_as_errors()
        {
            // A released port gets a quick refusal instead of waiting for an unroutable host.
            var port = ClosedPort();
            var failure = $"Failed to connect to server 'localhost,{port}'.{System.Environment.NewLine}";
            ITest connectionTest = new DatabaseConnectionTest(new NoWindowsIdentityService()) { Parameters = Connection(AuthenticationType.SqlServer, port) };
            ITest permissionsTest = new DatabasePermissionsTest(new NoWindowsIdentityService(), NullLogger<DatabasePermissionsTest>.Instance)
            {
                Parameters = new DatabasePermissionsParameters { Connection = Connection(AuthenticationType.SqlServer, port), Database = "master" }
            };
            // Windows impersonation with a domain user name goes through LogonUser, which throws
            // here. Its message becomes part of the reported failure.
            ITest logonTest = new DatabaseConnectionTest(new NoWindowsIdentityService()) { Parameters = Connection(AuthenticationType.WindowsImpersonation, port, @"CORP\tester") };

            // SqlClient retries a refused login until its default 15 s connect timeout; the second open
            // of the same connection string gets the pool's remembered error at once.
            var connection = await connectionTest.ExecuteAsync();
            var permissions = await permissionsTest.ExecuteAsync();
            var logon = await logonTest.ExecuteAsync();

            // A connection test reports exactly two messages: the parameters it used, then the
            // error.
            Assert.Equal(new[] { TestMessageType.Information, TestMessageType.Error }, connection.Messages.Select(message => message.Type));
            // The parameters message lists server with port, authentication type and login, but no
            // password.
            Assert.Equal(("Connection parameters", $"Server: localhost,{port}{System.Environment.NewLine}Authentication: SQL Server Authentication{System.Environment.NewLine}Login: sa"),
                (connection.Messages[0].Title, connection.Messages[0].Text));
            Assert.StartsWith(failure, connection.Messages[1].Text);
            Assert.StartsWith(failure, Assert.Single(permissions.Messages, message => message.Type == TestMessageType.Error).Text);
            // A failed logon still reports the user name as typed, then the logon error.
            Assert.EndsWith(@"Login: CORP\tester", logon.Messages[0].Text);
            // The failure text is the connect line, a newline and then the logon exception's
            // message.
            Assert.Equal(failure + "no logon here", logon.Messages[1].Text);
        }

        [Fact]
        public void Connection_string_carries_credentials_only_for_sql_server_authentication()
        {
            var sqlServer = Connection(AuthenticationType.SqlServer, 1433).ToConnectionString();
            // DataSource joins server and port as "server,port". SQL Server authentication keeps
            // user and password and leaves integrated security off.
            Assert.Equal(("localhost,1433", "sa", "secret", false), (sqlServer.DataSource, sqlServer.UserID, sqlServer.Password, sqlServer.IntegratedSecurity));

            foreach (var type in new[] { AuthenticationType.Windows, AuthenticationType.WindowsImpersonation })
            {
                var integrated = Connection(type, 1433).ToConnectionString();
                // Both Windows types leave out the user and password the parameters carry and
                // switch integrated security on instead.
                Assert.Equal(("localhost,1433", "", "", true), (integrated.DataSource, integrated.UserID, integrated.Password, integrated.IntegratedSecurity));
            }
        }

        [Fact]
        public void Credentials_are_required_for_sql_server_and_impersonation_only_and_lengths_always_count()
        {
            // Windows authentication needs no credentials, even null ones.
            Assert.True(Connection(AuthenticationType.Windows, 1433, null, null).Validate().IsValid);
            Assert.Equal(new[] { "UserName", "Password" }, Errors(Connection(AuthenticationType.SqlServer, 1433, null, null)));
            // Empty strings count as missing, just as null does.
            Assert.Equal(new[] { "UserName", "Password" }, Errors(Connection(AuthenticationType.WindowsImpersonation, 1433, "", "")));

            // These are the upper limits: a 122-character server, port 65535 and 128 characters
            // for user and password. One more on each fails below.
            var longest = new DatabaseConnectionParameters { Server = new string('s', 122), Port = 65535, UserName = new string('u', 128), Password = new string('p', 128) };
            Assert.True(longest.Validate().IsValid);
            var tooLong = new DatabaseConnectionParameters { Server = new string('s', 123), Port = 65536, UserName = new string('u', 129), Password = new string('p', 129) };
            Assert.Equal(new[] { "Server", "Port", "UserName", "Password" }, Errors(tooLong));
        }

        [Fact]
        public void Permissions_parameters_validate_their_connection_with_database_and_schema()
        {
            var parameters = new DatabasePermissionsParameters { Schema = new string('s', 129) };
            // A new permissions object has no server in its Connection, reported under the dotted
            // path Connection.Server. Database is missing, and the 129-character schema is too
            // long.
            Assert.Equal(new[] { "Connection.Server", "Database", "Schema" }, Errors(parameters));

            parameters.Connection.Server = "localhost";
            parameters.Database = "master";
            // Schema is optional, so null passes.
            parameters.Schema = null;
            Assert.True(parameters.Validate().IsValid);
        }

        private static string[] Errors(ITestParameters parameters) =>
            parameters.Validate().Errors.Select(error => error.PropertyName).ToArray();

        private static DatabaseConnectionParameters Connection(AuthenticationType type, int port, string userName = "sa", string password = "secret") =>
            new DatabaseConnectionParameters { Server = "localhost", Port = port, AuthenticationType = type, UserName = userName, Password = password };

        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Lets the tests run off Windows. Any path needing the current identity, a logon or
        /// impersonation fails with the same known message.
        /// </summary>
        private sealed class NoWindowsIdentityService : IIdentityService
        {
            public WindowsIdentity Current => throw new PlatformNotSupportedException("no logon here");
            public WindowsIdentity LogonUser(string domain, string userName, string password) => throw new PlatformNotSupportedException("no logon here");
            public Task RunImpersonatedAsync(WindowsIdentity identity, Func<Task> action) => throw new PlatformNotSupportedException("no logon here");
        }
    }
}
