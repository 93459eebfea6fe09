/*
 * Checks that two instances of the tool can reach each other over HTTP and HTTPS. In Client mode
 * it sends a GET to DomainName on each enabled port and expects the exact body "Hello, World!". In
 * Server mode it hosts Kestrel on HostIps and waits for one request. ExecuteAsync starts one task
 * per enabled protocol and awaits them together. Each task links the caller's token with a shared
 * timeout token and records abort, timeout, success or error, tagged "HTTP" or "HTTPS".
 */
using Elvotix.Environment.TestTool.Common.Extensions;
using Elvotix.Environment.TestTool.Connectivity;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.TestUtilities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Connectivity
{
    /// <summary>
    /// Implements test to check connectivity over HTTP and HTTPS protocols.
    /// </summary>
    [TestInfo(
        "HTTP connectivity",
        Description = "Checks the connection over HTTP and HTTPS protocols",
        Warning = "The test supports two modes:\r\n" +
                  " • Client mode: in this mode test checks connectivity on the configured port per each protocol" +
                  " by sending test requests and expecting predefined responses. Used in combination with another" +
                  " instance of the tool running in 'Server mode' on the other side.\r\n" +
                  " • Server mode: in this mode test initiates listening on the configured port per each protocol." +
                  " Used in combination with another instance of the tool running in 'Client mode' on the other side."
    )]
    public sealed class HttpConnectivityTest : ConnectivityTest<HttpConnectivityParameters>
    {
        /// <summary>
        /// Used only to log the full exception behind each error message; the user sees just the
        /// message text.
        /// </summary>
        private readonly ILogger<HttpConnectivityTest> _logger;

        /// <summary>
        /// Subject of the bundled certificate. A server certificate whose Subject matches this
        /// exactly is judged by its hash instead of by the usual policy checks.
        /// </summary>
        private const string CertificateSubject = "CN=Elvotix.Environment.TestTool, OU=General, O=Elvotix, L=TelAviv, S=TelAviv, C=IL";
        /// <summary>
        /// SHA-256 hash, 32 bytes, that a certificate with the bundled subject must have for the
        /// client to accept it.
        /// </summary>
        private static readonly byte[] CertificateHash = new byte[] { 0xbc, 0xac, 0x9e, 0xe9, 0x49, 0x57, 0xc5, 0x9a, 0x24, 0xe2, 0x16, 0x11, 0x08, 0xde, 0xd6, 0x2a, 0xaf, 0x23, 0x45, 0x6d, 0xde, 0xca, 0x93, 0xcc, 0x77, 0xcf, 0xdb, 0x6e, 0x5d, 0xd4, 0x9a, 0x26 };

        /// <summary>
        /// A null factory fails here at construction rather than at the first logged error.
        /// </summary>
        public HttpConnectivityTest(ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null)
                throw new ArgumentNullException(nameof(loggerFactory));

            _logger = loggerFactory.CreateLogger<HttpConnectivityTest>();
        }

        /// <summary>
        /// Both protocol tasks share one timeout source, so the limit covers the whole run, not
        /// each protocol separately. Failures inside each task's try block become messages rather
        /// than exceptions.
        /// </summary>
        protected override async Task ExecuteAsync(HttpConnectivityParameters parameters, CancellationToken cancellationToken = default)
        {
            // Only the TimeOfDay part of Timeout is used as a duration, and any date part is
            // ignored. The constructor default DateTime.MinValue.AddMinutes(5) gives 00:05:00, so
            // the source cancels after five minutes. When Timeout is null, no source is created.
            using var timeoutCancellationTokenSource = parameters.Timeout != null
                ? new CancellationTokenSource(parameters.Timeout.Value.TimeOfDay)
                : null;
            // Without a source, CancellationToken.None never fires, so the tasks then stop only on
            // the caller's token.
            var timeoutCancellationToken = timeoutCancellationTokenSource?.Token ?? CancellationToken.None;

            // Capacity of two, since there is at most one task per protocol.
            var tasks = new List<Task>(2);
            // Mode picks which side of the exchange this instance plays. If both protocol flags
            // are false, the list stays empty and WhenAll completes at once.
            if (parameters.Mode == ConnectivityMode.Client)
            {
                if (parameters.TestHttp)
                    tasks.Add(TestHttpClientAsync(parameters, cancellationToken, timeoutCancellationToken));
                if (parameters.TestHttps)
                    tasks.Add(TestHttpsClientAsync(parameters, cancellationToken, timeoutCancellationToken));
            }
            else
            {
                if (parameters.TestHttp)
                    tasks.Add(TestHttpServerAsync(parameters, cancellationToken, timeoutCancellationToken));
                if (parameters.TestHttps)
                    tasks.Add(TestHttpsServerAsync(parameters, cancellationToken, timeoutCancellationToken));
            }

            await Task.WhenAll(tasks);
        }

        private async Task TestHttpClientAsync(
            HttpConnectivityParameters parameters,
            CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            try
            {
                // This disables HttpClient's own default timeout, so only the linked token ends
                // the wait. The catch block can then tell a timeout apart from an abort.
                using var client = new HttpClient
                {
                    // We manage timeout ourselves
                    Timeout = Timeout.InfiniteTimeSpan
                };

                // Cancels the request on either a caller abort or a timeout. The original tokens
                // are checked separately in the catch block to tell which one fired.
                using var linkedCancellationTokenSource = CancellationTokenSource
                    .CreateLinkedTokenSource(cancellationToken, timeoutCancellationToken);
                var ct = linkedCancellationTokenSource.Token;
                // A non-success status makes GetStringAsync throw, so it is reported as an error
                // in the catch block, not as a wrong response.
                var response = await client.GetStringAsync($"http://{parameters.DomainName}:{parameters.HttpPort}", ct);
                // Ordinal exact match against the body that Startup writes. Any other body means
                // the server was reachable but not the expected one, so it is reported as a
                // warning rather than an error.
                if (string.Equals(response, "Hello, World!", StringComparison.Ordinal))
                    AddSuccessMessage("Succeeded", "HTTP");
                else
                    AddWarningMessage("Received unexpected response from the server", "HTTP");
            }
            catch (Exception ex)
            {
                // Caller cancellation is checked before the timeout, so if both have fired, the
                // run is reported as aborted.
                if (cancellationToken.IsCancellationRequested)
                    AddAbortMessage("The request was aborted", "HTTP");
                else if (timeoutCancellationToken.IsCancellationRequested)
                    AddWarningMessage("The server did not respond in the given timeout", "HTTP");
                else
                {
                    // The message shown carries only ex.Message, while the full exception goes to
                    // the log.
                    var message = "Failed to test HTTP connection";
                    AddErrorMessage($"{message}:{System.Environment.NewLine}{ex.Message}", "HTTP");
                    _logger.LogWarning(ex, message);
                }
            }
        }

        /// <summary>
        /// The host is built on each call, so the HTTP and HTTPS servers have separate service
        /// containers and separate notification features, and each stops on its own request.
        /// </summary>
        private async Task TestHttpServerAsync(
            HttpConnectivityParameters parameters,
            CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            var webHost = CreateDefaultWebHostBuilder()
                .UseKestrel(options =>
                {
                    // One endpoint per address in HostIps, all on the same port. If the port
                    // cannot be bound, RunAsync fails inside the try block and the failure is
                    // reported as an error.
                    foreach (IPAddress ip in HostIps)
                        options.Listen(ip, parameters.HttpPort);
                })
                .Build();

            // This is the same singleton that Startup resolves, so the first served request fires
            // StopRequested.
            var notificationFeature = webHost.Services.GetRequiredService<IWebHostLifetimeNotificationFeature>();
            try
            {
                // The host stops on whichever comes first: a caller abort, the timeout, or the
                // first served request.
                using var linkedCancellationTokenSource = CancellationTokenSource
                    .CreateLinkedTokenSource(cancellationToken, timeoutCancellationToken, notificationFeature.StopRequested);
                var ct = linkedCancellationTokenSource.Token;
                // RunAsync returns once the linked token fires, so the checks below decide which
                // of the three sources caused the stop.
                await webHost.RunAsync(ct);
                // Success is inferred when neither the caller's token nor the timeout token has
                // fired, which leaves a served request as the cause. A request that lands just as
                // the timeout fires is still reported as a timeout.
                if (cancellationToken.IsCancellationRequested)
                    AddAbortMessage("The server was stopped", "HTTP");
                else if (timeoutCancellationToken.IsCancellationRequested)
                    AddWarningMessage("The client did not request in the given timeout", "HTTP");
                else
                    AddSuccessMessage("Succeeded", "HTTP");
            }
            catch (Exception ex)
            {
                var message = "Failed to test HTTP connection";
                AddErrorMessage($"{message}:{System.Environment.NewLine}{ex.Message}", "HTTP");
                _logger.LogWarning(ex, message);
            }
        }

        /// <summary>
        /// Identifies the bundled certificate only by an exact ordinal Subject match. Because a
        /// subject can be copied, IsEmbeddedCertificateValid then checks the hash.
        /// </summary>
        private static bool IsEmbeddedCertificate(X509Certificate certificate)
        {
            return string.Equals(certificate.Subject, CertificateSubject, StringComparison.Ordinal);
        }

        private static bool IsEmbeddedCertificateValid(X509Certificate certificate)
        {
            // GetCertHash hashes the certificate's encoded form with SHA-256, and SequenceEqual
            // compares all 32 bytes in order against the stored hash.
            var certificateHash = certificate.GetCertHash(HashAlgorithmName.SHA256);
            return certificateHash != null && certificateHash.SequenceEqual(CertificateHash);
        }

        /// <summary>
        /// Certificate callback for the HTTPS client. An ordinary certificate passes only with no
        /// SSL policy errors. For a certificate with the bundled subject, the hash check replaces
        /// that result. A bundled certificate with the right hash is therefore accepted despite
        /// chain or name errors, and one with a wrong hash is rejected even when the policy checks
        /// pass.
        /// </summary>
        private static bool OnServerCertificateValidation(
            object sender,
            X509Certificate? certificate,
            X509Chain? chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            var isValid = sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            if (IsEmbeddedCertificate(certificate))
                isValid = IsEmbeddedCertificateValid(certificate);
            return isValid;
        }

		/// <summary>
		/// Builds the HTTPS server certificate. The password goes through NetworkCredential only to
		/// get a SecureString for the X509Certificate2 constructor.
		/// </summary>
		private static X509Certificate2 GetCertificate( HttpConnectivityParameters parameters )
		{
			X509Certificate2 certificate ;

			if ( parameters.UseEmbeddedCertificate )
			{
				Assembly assembly = typeof( HttpConnectivityTest ).Assembly;
				// The resource name is the assembly's simple name followed by the file name, so
				// renaming the assembly changes the lookup. A missing resource gives a null
				// stream.
				Stream? resourceStream = assembly.GetManifestResourceStream( $"{assembly.GetName().Name}.Elvotix.Environment.TestTool.pfx" );
				NetworkCredential credentials = new NetworkCredential( string.Empty, "EMBEDDED_CERTIFICATE_PASSWORD" );
				certificate = new X509Certificate2( resourceStream.AsByteArray(), credentials.SecurePassword );
			}
			else
			{
                // Same loading as the validator's IsCertificateValid, but exceptions here are not
                // caught in this method.
                byte[] certificateBytes = File.ReadAllBytes( parameters.CertificateFilePath );
                NetworkCredential credentials = new NetworkCredential( string.Empty, parameters.CertificatePassword );
                certificate = new X509Certificate2( certificateBytes,  credentials.SecurePassword );
			}
			return certificate;
		}

        private async Task TestHttpsClientAsync(
            HttpConnectivityParameters parameters,
            CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            try
            {
                // CreateHttp returns an HttpWebRequest, which lets a certificate callback be
                // attached to this single request instead of process-wide.
                var request = WebRequest.CreateHttp($"https://{parameters.DomainName}:{parameters.HttpsPort}");
                // The callback is attached before the request is sent; without it, the bundled
                // certificate would face only the default policy checks.
                request.ServerCertificateValidationCallback += OnServerCertificateValidation;


                // Same linking as the HTTP client, so caller aborts and timeouts both cancel the
                // request.
                using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellationToken);
                var ct = linkedCancellationTokenSource.Token;
                var response = await request.GetStringAsync(ct);
                if (string.Equals(response, "Hello, World!", StringComparison.Ordinal))
                    AddSuccessMessage("Succeeded", "HTTPS");
                else
                    AddWarningMessage("Received unexpected response from the server", "HTTPS");
            }
            catch (Exception ex)
            {
                if (cancellationToken.IsCancellationRequested)
                    AddAbortMessage("The request was aborted", "HTTPS");
                else if (timeoutCancellationToken.IsCancellationRequested)
                    AddWarningMessage("The server did not respond in the given timeout", "HTTPS");
                else
                {
                    // Prefers the message of an AuthenticationException found by
                    // FindInternalException, then that of an HttpRequestException, then the outer
                    // exception's own message.
                    var sslException = ex.FindInternalException<AuthenticationException>();
                    var httpClientException = ex.FindInternalException<HttpRequestException>();
                    var errorMessage = sslException?.Message ?? httpClientException?.Message ?? ex.Message;
                    var message = "Failed to test HTTPS connection";
                    AddErrorMessage($"{message}:{System.Environment.NewLine}{errorMessage}", "HTTPS");
                    _logger.LogWarning(ex, message);
                }
            }
        }

        private async Task TestHttpsServerAsync(
            HttpConnectivityParameters parameters,
            CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            // Same flow as TestHttpServerAsync, except that every endpoint uses TLS with one
            // certificate.
            var webHost = CreateDefaultWebHostBuilder()
                .UseKestrel(options =>
                {
                    // The certificate is loaded once inside the Kestrel options callback and
                    // shared by all endpoints, so a load failure surfaces wherever Kestrel runs
                    // this callback.
                    var certificate = GetCertificate(parameters);
                    foreach (IPAddress ip in HostIps)
                        options.Listen(ip, parameters.HttpsPort, builder => builder.UseHttps(certificate));
                })
                .Build();

            var notificationFeature = webHost.Services.GetRequiredService<IWebHostLifetimeNotificationFeature>();
            try
            {
                using var linkedCancellationTokenSource = CancellationTokenSource
                    .CreateLinkedTokenSource(cancellationToken, timeoutCancellationToken, notificationFeature.StopRequested);
                var ct = linkedCancellationTokenSource.Token;
                await webHost.RunAsync(ct);
                // Same order as the HTTP server: abort, then timeout, and otherwise success from a
                // served request.
                if (cancellationToken.IsCancellationRequested)
                    AddAbortMessage("The server was stopped", "HTTPS");
                else if (timeoutCancellationToken.IsCancellationRequested)
                    AddWarningMessage("The client did not request in the given timeout", "HTTPS");
                else
                    AddSuccessMessage("Succeeded", "HTTPS");
            }
            catch (Exception ex)
            {
                var message = "Failed to test HTTPS connection";
                AddErrorMessage($"{message}:{System.Environment.NewLine}{ex.Message}", "HTTPS");
                _logger.LogWarning(ex, message);
            }
        }
    }
}
