/*
 * Runs the TCP connectivity test in one of two roles. In client mode it connects to DomainName and
 * checks the reply. The plain check only reads and expects a fixed greeting; the duplex check
 * sends a fixed text and expects it echoed back inside a greeting. In server mode it starts a
 * Kestrel host on every address in HostIps with a connection handler. That handler answers one
 * client and then asks the host to stop through IWebHostLifetimeNotificationFeature. The enabled
 * checks run concurrently, and each one records its outcome as a success, warning, abort or error
 * message tagged with the protocol name.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipelines;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain.Attributes;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Connectivity
{
    [TestInfo("TCP connectivity", Description = "Checks the connection over TCP (regular and duplex) protocols",
        Warning = "The test supports two modes:\r\n"
                  + " • Client mode: in this mode test checks connectivity on the configured port per each protocol "
                  + "by sending test requests and expecting predefined responses. Used in combination with another instance of the tool "
                  + "running in 'Server mode' on the other side.\r\n"
                  + " • Server mode: in this mode test initiates listening on the configured port per each protocol. "
                  + "Used in combination with another instance of the tool running in 'Client mode' on the other side.")]
    public sealed class TcpConnectivityTest : ConnectivityTest<TcpConnectivityParameters>
    {
        private readonly ILogger<TcpConnectivityTest> _logger;

        public TcpConnectivityTest([NotNull] ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            _logger = loggerFactory.CreateLogger<TcpConnectivityTest>();
        }

        protected override async Task ExecuteAsync([NotNull] TcpConnectivityParameters parameters,
            CancellationToken cancellationToken = default)
        {
            // Timeout is a date-time value, and only its TimeOfDay is used as the limit, so
            // 00:00:30 on any date gives 30 seconds. With no timeout there is no source, and the
            // token below never fires.
            using var timeoutCancellationTokenSource = parameters.Timeout != null
                ? new CancellationTokenSource(parameters.Timeout.Value.TimeOfDay)
                : null;
            var timeoutCancellationToken = timeoutCancellationTokenSource?.Token ?? CancellationToken.None;

            // Capacity 2 matches the largest number of checks, one per protocol.
            var tasks = new List<Task>(2);
            if (parameters.Mode == ConnectivityMode.Client)
            {
                if (parameters.TestTcp)
                {
                    tasks.Add(
                        TestTcpClientAsync(parameters, cancellationToken, timeoutCancellationToken));
                }

                if (parameters.TestTcpDuplex)
                {
                    tasks.Add(TestTcpDuplexClientAsync(parameters, cancellationToken, timeoutCancellationToken));
                }
            }
            else
            {
                if (parameters.TestTcp)
                {
                    tasks.Add(
                        TestTcpServerAsync(parameters, cancellationToken, timeoutCancellationToken));
                }

                if (parameters.TestTcpDuplex)
                {
                    tasks.Add(
                        TestTcpDuplexServerAsync(parameters, cancellationToken,
                            timeoutCancellationToken));
                }
            }

            // The client checks record every exception as a message. In server mode, building the
            // host happens before the try block, so a failure there reaches this await.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Only a refused connection gets fixed text. Every other socket error, like any other
        /// exception, returns the exception's own Message, so the default branch gives the same
        /// value the method started with.
        /// </summary>
        private static string GetExceptionMessage(Exception exception)
        {
            string message = exception.Message;

            if (exception is SocketException socketException)
            {
                switch (socketException.SocketErrorCode)
                {
                    case SocketError.ConnectionRefused:
                        message =
                            "No connection could be made because the target machine actively refused it.";
                        break;
                    default:
                        message = socketException.Message;
                        break;
                }
            }

            return message;
        }

        /// <summary>
        /// The plain cancellationToken is used twice: linked with the timeout for the read, and
        /// inspected in the catch block to tell a user abort apart from a timeout.
        /// </summary>
        private async Task TestTcpClientAsync(TcpConnectivityParameters parameters,
            [UsedImplicitly] CancellationToken cancellationToken, CancellationToken timeoutCancellationToken)
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    // This ConnectAsync overload takes no token, so neither an abort nor the
                    // timeout stops a connect attempt in progress; only the read below can be
                    // cancelled.
                    await tcpClient.ConnectAsync(parameters.DomainName, parameters.TcpPort);

                    await using NetworkStream networkStream = tcpClient.GetStream();
                    {
                        if (networkStream.CanRead)
                        {
                            using CancellationTokenSource operationCancellationTokenSource =
                                CancellationTokenSource.CreateLinkedTokenSource(cancellationToken,
                                    timeoutCancellationToken);
                            CancellationToken operationCancellationToken = operationCancellationTokenSource.Token;

                            // A single read of at most 1024 bytes is made, and only what that
                            // first read returned is decoded and compared.
                            byte[] responseData = new byte[1024];
                            int responseDataLength =
                                await networkStream.ReadAsync(responseData, operationCancellationToken);
                            string responseString =
                                Encoding.UTF8.GetString(responseData, 0, responseDataLength);

                            // The comparison is ordinal, so the decoded bytes must equal exactly
                            // what TcpConnectionHandler sends, with nothing extra such as a
                            // newline.
                            if (string.Equals(responseString, "Hello, World!", StringComparison.Ordinal))
                            {
                                AddSuccessMessage("Succeeded", "TCP");
                            }
                            else
                            {
                                AddWarningMessage("Received unexpected response from the server",
                                    "TCP");
                            }
                        }
                        else
                        {
                            AddWarningMessage("Unable to read data from the transport connection",
                                "TCP");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The user's token is checked before the timeout, so when both have fired the
                // outcome is reported as an abort.
                if (cancellationToken.IsCancellationRequested)
                {
                    AddAbortMessage("The request was aborted", "TCP");
                    return;
                }

                if (timeoutCancellationToken.IsCancellationRequested)
                {
                    AddWarningMessage("The server did not respond in the given timeout",
                        "TCP");
                    return;
                }

                // Any other failure, including a refused connection, becomes an error message
                // built by GetExceptionMessage, and the full exception is also logged as a
                // warning.
                string message = "Failed to test TCP connection";
                string exceptionMessage = GetExceptionMessage(exception);
                AddErrorMessage(message + ":" + System.Environment.NewLine + exceptionMessage,
                    "TCP");
                _logger.LogWarning(exception, message);
            }
        }

        private async Task TestTcpServerAsync(TcpConnectivityParameters parameters, CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            // One listener is opened per address in HostIps, all on TcpPort. Each connection goes
            // to a TcpConnectionHandler, which the host builds with the notification feature from
            // its services.
            IWebHost webHost = CreateDefaultWebHostBuilder().UseKestrel(options =>
            {
                foreach (IPAddress hostIp in HostIps)
                {
                    options.Listen(hostIp, parameters.TcpPort,
                        builder => builder.UseConnectionHandler<TcpConnectionHandler>());
                }
            }).Build();

            // The feature's StopRequested token is linked with the user and timeout tokens below.
            // The host therefore stops at whichever comes first: a handled connection, an abort or
            // the timeout.
            IWebHostLifetimeNotificationFeature notificationFeature =
                webHost.Services.GetRequiredService<IWebHostLifetimeNotificationFeature>();

            try
            {
                using CancellationTokenSource compoundCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken, timeoutCancellationToken, notificationFeature.StopRequested);
                CancellationToken compoundCancellationToken = compoundCancellationTokenSource.Token;

                // RunAsync returns only once the linked token fires; the checks that follow work
                // out which source fired it.
                await webHost.RunAsync(compoundCancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    AddAbortMessage("The server was stopped", "TCP");
                    return;
                }

                if (timeoutCancellationToken.IsCancellationRequested)
                {
                    AddWarningMessage("The client did not request in the given timeout", "TCP");
                    return;
                }

                // Reaching this line means neither the user nor the timeout token fired, so the
                // stop came from the handler after it answered a client.
                AddSuccessMessage("Succeeded", "TCP");
            }
            catch (Exception exception)
            {
                // Unlike the client path, failures here are not split into abort or timeout, and
                // they use the raw exception message.
                string message = "Failed to test TCP connection";
                AddErrorMessage(message + ":" + System.Environment.NewLine + exception.Message,
                    "TCP");
                _logger.LogWarning(exception, message);
            }
        }

        /// <summary>
        /// Follows the same flow and abort-before-timeout ordering as TestTcpClientAsync, but
        /// writes before reading and connects to TcpDuplexPort.
        /// </summary>
        private async Task TestTcpDuplexClientAsync(TcpConnectivityParameters parameters,
            [UsedImplicitly] CancellationToken cancellationToken, CancellationToken timeoutCancellationToken)
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    await tcpClient.ConnectAsync(parameters.DomainName, parameters.TcpDuplexPort);

                    await using NetworkStream networkStream = tcpClient.GetStream();
                    {
                        if (networkStream.CanWrite)
                        {
                            using CancellationTokenSource operationCancellationTokenSource =
                                CancellationTokenSource.CreateLinkedTokenSource(cancellationToken,
                                    timeoutCancellationToken);
                            CancellationToken operationCancellationToken = operationCancellationTokenSource.Token;

                            // TcpDuplexConnectionHandler wraps whatever it receives as "Hello, " +
                            // text + "!", so this text produces the exact reply expected below.
                            byte[] requestData = Encoding.UTF8.GetBytes("Environment Test Tool");
                            await networkStream.WriteAsync(requestData, 0, requestData.Length,
                                operationCancellationToken);

                            if (networkStream.CanRead)
                            {
                                byte[] responseData = new byte[1024];
                                int responseDataLength =
                                    await networkStream.ReadAsync(responseData, operationCancellationToken);
                                string responseString =
                                    Encoding.UTF8.GetString(responseData, 0, responseDataLength);

                                // As with the plain check, only one read of up to 1024 bytes is
                                // compared, using an ordinal comparison.
                                if (string.Equals(responseString, "Hello, Environment Test Tool!",
                                    StringComparison.Ordinal))
                                {
                                    AddSuccessMessage("Succeeded", "TCP (Duplex)");
                                }
                                else
                                {
                                    AddWarningMessage("Received unexpected response from the server",
                                        "TCP (Duplex)");
                                }
                            }
                            else
                            {
                                AddWarningMessage("Unable to read data from the transport connection",
                                    "TCP (Duplex)");
                            }
                        }
                        else
                        {
                            AddWarningMessage("Unable to write data to the transport connection",
                                "TCP (Duplex)");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    AddAbortMessage("The request was aborted", "TCP (Duplex)");
                    return;
                }

                if (timeoutCancellationToken.IsCancellationRequested)
                {
                    AddWarningMessage("The server did not respond in the given timeout",
                        "TCP (Duplex)");
                    return;
                }

                string message = "Failed to test TCP (Duplex) connection";
                string exceptionMessage = GetExceptionMessage(exception);
                AddErrorMessage(message + ":" + System.Environment.NewLine + exceptionMessage,
                    "TCP (Duplex)");
                _logger.LogWarning(exception, message);
            }
        }

        /// <summary>
        /// Mirrors TestTcpServerAsync, but listens on TcpDuplexPort with TcpDuplexConnectionHandler
        /// and tags its messages "TCP (Duplex)".
        /// </summary>
        private async Task TestTcpDuplexServerAsync(TcpConnectivityParameters parameters,
            CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            IWebHost webHost = CreateDefaultWebHostBuilder().UseKestrel(options =>
            {
                foreach (IPAddress hostIp in HostIps)
                {
                    options.Listen(hostIp, parameters.TcpDuplexPort,
                        builder => builder.UseConnectionHandler<TcpDuplexConnectionHandler>());
                }
            }).Build();

            IWebHostLifetimeNotificationFeature notificationFeature =
                webHost.Services.GetRequiredService<IWebHostLifetimeNotificationFeature>();

            try
            {
                using CancellationTokenSource compoundCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken, timeoutCancellationToken, notificationFeature.StopRequested);
                CancellationToken compoundCancellationToken = compoundCancellationTokenSource.Token;

                await webHost.RunAsync(compoundCancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    AddAbortMessage("The server was stopped", "TCP (Duplex)");
                    return;
                }

                if (timeoutCancellationToken.IsCancellationRequested)
                {
                    AddWarningMessage("The client did not request in the given timeout", "TCP (Duplex)");
                    return;
                }

                AddSuccessMessage("Succeeded", "TCP (Duplex)");
            }
            catch (Exception exception)
            {
                string message = "Failed to test TCP (Duplex) connection";
                AddErrorMessage(message + ":" + System.Environment.NewLine + exception.Message,
                    "TCP (Duplex)");
                _logger.LogWarning(exception, message);
            }
        }

        /// <summary>
        /// Sends the fixed greeting without reading anything, then asks the host to stop. The first
        /// connection served therefore ends the server check as a success.
        /// </summary>
        private sealed class TcpConnectionHandler : ConnectionHandler
        {
            /// <summary>
            /// This is the exact text the client check compares against with an ordinal comparison.
            /// </summary>
            private static readonly byte[] GreetingData = Encoding.UTF8.GetBytes("Hello, World!");

            private readonly IWebHostLifetimeNotificationFeature _notificationFeature;

            public TcpConnectionHandler(IWebHostLifetimeNotificationFeature notificationFeature)
            {
                _notificationFeature = notificationFeature;
            }

            public override async Task OnConnectedAsync(ConnectionContext connection)
            {
                await connection.Transport.Output.WriteAsync(GreetingData);

                // RequestStop cancels StopRequested, which is part of the linked token passed to
                // RunAsync in TestTcpServerAsync.
                _notificationFeature.RequestStop();
            }
        }

        /// <summary>
        /// Reads from the client once and replies with the text wrapped as "Hello, &lt;text&gt;!".
        /// The client's "Environment Test Tool" gives "Hello, Environment Test Tool!", which the
        /// duplex client expects.
        /// </summary>
        private sealed class TcpDuplexConnectionHandler : ConnectionHandler
        {
            private readonly IWebHostLifetimeNotificationFeature _notificationFeature;

            public TcpDuplexConnectionHandler(IWebHostLifetimeNotificationFeature notificationFeature)
            {
                _notificationFeature = notificationFeature;
            }

            public override async Task OnConnectedAsync(ConnectionContext connection)
            {
                // Only the first read result is used; the bytes it holds, decoded as UTF-8, form
                // the echoed text.
                ReadResult readResult =
                    await connection.Transport.Input.ReadAsync();

                byte[] readData =
                    readResult.Buffer.ToArray();

                string text = "Hello, " + Encoding.UTF8.GetString(readData) + "!";
                byte[] data = Encoding.UTF8.GetBytes(text);

                await connection.Transport.Output.WriteAsync(data);

                _notificationFeature.RequestStop();
            }
        }
    }
}
