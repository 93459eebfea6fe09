/*
 * Probes each configured website with an HTTP GET and records a success or a warning message per
 * site. Any HTTP status counts as success, because reaching a response is enough. Failures are
 * logged and reported, but they do not stop the loop. Cancellation ends the run early.
 */
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Connectivity
{
    [TestInfo("Internet connectivity")]
    public sealed class InternetConnectionTest : ParameterizedTestBase<InternetConnectionParameters>
    {
        private readonly ILogger<InternetConnectionTest> _logger;

        public InternetConnectionTest(ILogger<InternetConnectionTest> logger)
        {
            _logger = logger ?? throw new ArgumentNullException();
        }

        protected override async Task ExecuteAsync(InternetConnectionParameters parameters, CancellationToken cancellationToken = default)
        {
            // One client is shared by every request in this run and is disposed when the method
            // returns.
            using var client = new HttpClient();
            foreach (string website in parameters.GetWebsites())
            {
                // Checked before each site, so a cancellation stops the loop between requests as
                // well as during one.
                cancellationToken.ThrowIfCancellationRequested();

                // Exceptions that IsCancelledException reports pass the catch filter and
                // propagate, so cancellation aborts the test instead of becoming a warning.
                try
                {
                    // A relative or malformed address throws here and is reported as a failed
                    // connection for that site.
                    var url = new Uri(website, UriKind.Absolute);
                    // ResponseHeadersRead lets the call finish once headers arrive, so the body is
                    // never downloaded; disposing the response releases the connection.
                    using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                    AddSuccessMessage("Connection succeeded", website);
                }
                catch (Exception ex) when (!IsCancelledException(ex))
                {
                    AddWarningMessage("Connection failed: " + ex.Message, website);
                    _logger.LogWarning(ex, "Failed to check connection to: {Url}", website);
                }
            }
        }
    }
}
