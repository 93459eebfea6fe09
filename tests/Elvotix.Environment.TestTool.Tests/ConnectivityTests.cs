/*
 * Exercises the connectivity plug-in through a TestHost: discovery of its five cases from the
 * settings, paired server and client runs on loopback, refused and timed-out clients, port
 * availability, website reachability and parameter validation. Ports come from FreePort, which
 * lets the OS pick an unused loopback port and releases it, so tests bind no fixed numbers.
 * RunPairAsync starts a server-mode host, polls the machine's active TCP listeners until the given
 * ports are open, and only then runs a client-mode host. The Set extension methods fill mode, host
 * name, ports and timeout in one step.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Connectivity;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Xunit;

namespace Elvotix.Environment.TestTool.Tests
{
    public class ConnectivityTests
    {
        [Fact]
        public async Task The_five_tests_come_from_appsettings_and_run_in_one_session()
        {
            using var host = TestHost.Create();
            // Cases are filtered to the namespace of PortsTest, so cases from other plug-ins in
            // the settings cannot change the order asserted next.
            var cases = (await host.DiscoverAsync()).Where(c => c.TestInfo.TestType.Namespace == typeof(PortsTest).Namespace).ToArray();
            Assert.Equal(new[] { "HttpConnectivityTest", "TcpConnectivityTest", "InternetConnectionTest", "PortsTest", "ProxyTest" },
                cases.Select(c => c.TestInfo.TestType.Name));
            // Index 3 is PortsTest by the order just asserted. Its port list is one
            // semicolon-separated string.
            Assert.Equal("80;443;8081;8082", ((PortsParameters) cases[3].Parameters).Ports);

            // Loopback only: the two servers time out at once, the site and the port are free ports here.
            ((HttpConnectivityParameters) cases[0].Parameters).Set(ConnectivityMode.Server, FreePort(), FreePort(), seconds: 1);
            ((TcpConnectivityParameters) cases[1].Parameters).Set(ConnectivityMode.Server, FreePort(), FreePort(), seconds: 1);
            ((InternetConnectionParameters) cases[2].Parameters).Websites = $"http://localhost:{FreePort()}";
            ((PortsParameters) cases[3].Parameters).Ports = FreePort().ToString();
            // result.TestSuite comes back in case order, so the outcome at index i below belongs
            // to cases[i].
            var result = await host.RunAsync(cases);

            // Proxy configuration fails here: Linux has no Windows registry.
            Assert.Equal(new[] { TestOutcome.Warning, TestOutcome.Warning, TestOutcome.Warning, TestOutcome.Passed, TestOutcome.Failed },
                result.TestSuite.Select(r => r.Outcome));
        }

        [Fact]
        public async Task Http_and_https_server_and_client_succeed_with_the_embedded_certificate()
        {
            int httpPort = FreePort(), httpsPort = FreePort();
            var (server, client) = await RunPairAsync<HttpConnectivityTest, HttpConnectivityParameters>(
                (p, mode) => p.Set(mode, httpPort, httpsPort), httpsPort);

            // Titles keeps only Success messages and sorts them, so the check holds whichever
            // protocol finished first.
            Assert.Equal(new[] { "HTTP", "HTTPS" }, Titles(server, TestMessageType.Success));
            Assert.Equal(new[] { "HTTP", "HTTPS" }, Titles(client, TestMessageType.Success));
        }

        [Fact]
        public async Task Tcp_plain_and_duplex_server_and_client_succeed()
        {
            int tcpPort = FreePort(), duplexPort = FreePort();
            // Both ports are passed, so the client waits until the plain and the duplex listener
            // are both up.
            var (server, client) = await RunPairAsync<TcpConnectivityTest, TcpConnectivityParameters>(
                (p, mode) => p.Set(mode, tcpPort, duplexPort), tcpPort, duplexPort);

            Assert.Equal(new[] { "TCP", "TCP (Duplex)" }, Titles(server, TestMessageType.Success));
            Assert.Equal(new[] { "TCP", "TCP (Duplex)" }, Titles(client, TestMessageType.Success));
        }

        [Fact]
        public async Task Clients_with_no_server_fail()
        {
            using var host = TestHost.Create();
            // The ports were released by FreePort, so nothing listens on them and each connection
            // attempt is refused.
            var tcp = await host.RunTestAsync<TcpConnectivityTest, TcpConnectivityParameters>(p => p.Set(ConnectivityMode.Client, FreePort(), FreePort()));
            var http = await host.RunTestAsync<HttpConnectivityTest, HttpConnectivityParameters>(p => p.Set(ConnectivityMode.Client, FreePort(), FreePort()));

            Assert.Equal(TestOutcome.Failed, tcp.Outcome);
            // All rather than Contains: the plain and the duplex attempt must both report the
            // refusal.
            Assert.All(tcp.Messages, m => Assert.EndsWith("the target machine actively refused it.", m.Text));
            Assert.Equal(TestOutcome.Failed, http.Outcome);
            // Only the HTTPS message is required to carry this prefix, so Contains is enough here.
            Assert.Contains(http.Messages, m => m.Title == "HTTPS" && m.Text.StartsWith("Failed to test HTTPS connection:"));
        }

        [Fact]
        public async Task A_server_that_never_answers_times_the_client_out()
        {
            using var host = TestHost.Create();
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start(); // accepts connections (backlog) and never sends
            try
            {
                int port = ((IPEndPoint) silent.LocalEndpoint).Port;
                // Both ports point at the silent listener, so the plain and the duplex checks each
                // wait out the one-second timeout.
                var result = await host.RunTestAsync<TcpConnectivityTest, TcpConnectivityParameters>(p => p.Set(ConnectivityMode.Client, port, port, seconds: 1));

                // A timeout is graded Warning, unlike the refused connection in the test above,
                // which is graded Failed.
                Assert.Equal(TestOutcome.Warning, result.Outcome);
                Assert.All(result.Messages, m => Assert.Equal("The server did not respond in the given timeout", m.Text));
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion throws.
                silent.Stop();
            }
        }

        [Fact]
        public async Task Ports_held_here_are_not_available_and_free_ones_are()
        {
            using var host = TestHost.Create();
            var held = new TcpListener(IPAddress.Loopback, 0);
            held.Start();
            try
            {
                int heldPort = ((IPEndPoint) held.LocalEndpoint).Port, freePort = FreePort();
                // The held port is listed twice. The expected messages show one message per
                // distinct port, in first-seen order, titled with the port number.
                var result = await host.RunTestAsync<PortsTest, PortsParameters>(p => p.Ports = $"{heldPort};{freePort};{heldPort}");

                // One unavailable port is enough to turn the whole case into a Warning.
                Assert.Equal(TestOutcome.Warning, result.Outcome);
                Assert.Equal(new[] { (TestMessageType.Warning, "Not Available", heldPort.ToString()), (TestMessageType.Success, "Available", freePort.ToString()) },
                    result.Messages.Select(m => (m.Type, m.Text, m.Title)));
            }
            finally
            {
                held.Stop();
            }
        }

        [Fact]
        public async Task Internet_site_on_loopback_succeeds_and_an_unreachable_one_warns()
        {
            using var host = TestHost.Create();
            int sitePort = FreePort();
            using var site = new HttpListener { Prefixes = { $"http://localhost:{sitePort}/" } };
            site.Start();
            // GetContextAsync completes on the first request only, and the continuation closes
            // that response. Awaiting serve later confirms the site was actually requested.
            var serve = site.GetContextAsync().ContinueWith(c => c.Result.Response.Close());
            // The unreachable site is a released free port on localhost, so its request is refused
            // without leaving the machine.
            string reachable = $"http://localhost:{sitePort}/", unreachable = $"http://localhost:{FreePort()}/";

            var result = await host.RunTestAsync<InternetConnectionTest, InternetConnectionParameters>(p => p.Websites = $"{reachable};{unreachable}");
            await serve;

            Assert.Equal(TestOutcome.Warning, result.Outcome);
            // There is one message per website, in list order, titled with the URL as given.
            Assert.Equal(new[] { (TestMessageType.Success, reachable), (TestMessageType.Warning, unreachable) },
                result.Messages.Select(m => (m.Type, m.Title)));
        }

        [Fact]
        public async Task Validators_check_ports_protocols_certificate_file_and_websites()
        {
            using var host = TestHost.Create();
            var cases = await host.DiscoverAsync();
            var http = (HttpConnectivityParameters) cases.Find<HttpConnectivityTest>().Parameters;
            var tcp = (TcpConnectivityParameters) cases.Find<TcpConnectivityTest>().Parameters;
            var ports = (PortsParameters) cases.Find<PortsTest>().Parameters;
            var internet = (InternetConnectionParameters) cases.Find<InternetConnectionTest>().Parameters;

            // The discovered settings validate as they are.
            Assert.True(http.Validate().IsValid);
            http.HttpsPort = 65536;
            http.Mode = ConnectivityMode.Client;
            http.DomainName = "";
            // Errors sorts distinct property names alphabetically. In client mode an empty
            // DomainName is reported, and 65536 is one above the highest TCP port.
            Assert.Equal(new[] { "DomainName", "HttpsPort" }, Errors(http.Validate()));
            http.TestHttps = false; // an unused port is not checked
            http.TestHttp = false;
            // With neither protocol selected, the error lands on each toggle. DomainName is still
            // reported because the mode is still Client.
            Assert.Equal(new[] { "DomainName", "TestHttp", "TestHttps" }, Errors(http.Validate()));
            tcp.TestTcp = tcp.TestTcpDuplex = false;
            Assert.Equal(new[] { "TestTcp", "TestTcpDuplex" }, Errors(tcp.Validate()));

            // A certificate file: the right password passes, a wrong one fails on both fields.
            var file = Path.GetTempFileName();
            // Creates a real self-signed RSA certificate valid for one day and exports it as a
            // password-protected PFX, so the validator has a file to open.
            using (var rsa = RSA.Create(2048))
                File.WriteAllBytes(file, new CertificateRequest("CN=test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                    .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1)).Export(X509ContentType.Pfx, "secret"));
            // Back in server mode with in-range ports, only the certificate fields are left that
            // could fail.
            http.Set(ConnectivityMode.Server, 80, 443);
            http.TestHttps = true;
            http.UseEmbeddedCertificate = false;
            http.CertificateFilePath = file;
            http.CertificatePassword = "secret";
            Assert.True(http.Validate().IsValid);
            http.CertificatePassword = "wrong";
            Assert.Equal(new[] { "CertificateFilePath", "CertificatePassword" }, Errors(http.Validate()));

            // A trailing semicolon passes, so an empty last entry is ignored. A non-numeric entry
            // fails, and so does a port above 65535.
            ports.Ports = "80;";
            Assert.True(ports.Validate().IsValid);
            ports.Ports = "80;x";
            Assert.False(ports.Validate().IsValid);
            ports.Ports = "65536";
            Assert.False(ports.Validate().IsValid);

            // Each website needs an http or https scheme. A bare host name fails, and so does an
            // empty list.
            internet.Websites = "http://a.test;https://b.test";
            Assert.True(internet.Validate().IsValid);
            internet.Websites = "http://a.test;b.test";
            Assert.False(internet.Validate().IsValid);
            internet.Websites = "";
            Assert.False(internet.Validate().IsValid);
        }

        /// <summary>
        /// Two instances of the tool, one in server mode and one in client mode, run their own
        /// session on this machine; the client starts once the server listens on all its ports.
        /// </summary>
        private static async Task<(TestCaseResult Server, TestCaseResult Client)> RunPairAsync<TTest, TParameters>(
            Action<TParameters, ConnectivityMode> set, params int[] ports)
        {
            // Separate hosts give the server and the client their own session and services, as two
            // copies of the tool would have.
            using var serverHost = TestHost.Create();
            using var clientHost = TestHost.Create();
            // The server task is not awaited here; it has to keep running while the client
            // connects.
            var server = serverHost.RunTestAsync<TTest, TParameters>(p => set(p, ConnectivityMode.Server));
            var listeners = IPGlobalProperties.GetIPGlobalProperties();
            // Polls at most 200 times at 50 ms, about ten seconds, until every given port shows up
            // among active TCP listeners. After that the client starts regardless.
            for (int i = 0; i < 200 && !ports.All(port => listeners.GetActiveTcpListeners().Any(e => e.Port == port)); i++)
                await Task.Delay(50);
            var client = await clientHost.RunTestAsync<TTest, TParameters>(p => set(p, ConnectivityMode.Client));
            // The server is awaited last, so both run at the same time. Awaiting it before the
            // client would block until the server's run ended.
            return (await server, client);
        }

        private static int FreePort()
        {
            // Port 0 makes the OS choose an unused port. The listener is stopped at once so the
            // caller can bind that port, though nothing reserves it in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string[] Titles(TestCaseResult result, TestMessageType type) =>
            result.Messages.Where(m => m.Type == type).Select(m => m.Title).OrderBy(t => t).ToArray();

        /// <summary>
        /// Distinct folds several failed rules on one property into one name, and OrderBy makes the
        /// expected arrays alphabetical.
        /// </summary>
        private static string[] Errors(Domain.Validation.ValidationResult result) =>
            result.Errors.Select(e => e.PropertyName).Distinct().OrderBy(n => n).ToArray();
    }

    internal static class ConnectivityParametersExtensions
    {
        /// <summary>
        /// Timeout is kept as a DateTime: MinValue plus the seconds, so the default of 20 is
        /// MinValue at 00:00:20. DomainName is this machine's host name, so a client and a server
        /// on one machine find each other.
        /// </summary>
        public static void Set(this HttpConnectivityParameters p, ConnectivityMode mode, int httpPort, int httpsPort, int seconds = 20)
        {
            (p.Mode, p.DomainName, p.HttpPort, p.HttpsPort, p.Timeout) = (mode, Dns.GetHostName(), httpPort, httpsPort, DateTime.MinValue.AddSeconds(seconds));
        }

        public static void Set(this TcpConnectivityParameters p, ConnectivityMode mode, int tcpPort, int duplexPort, int seconds = 20)
        {
            (p.Mode, p.DomainName, p.TcpPort, p.TcpDuplexPort, p.Timeout) = (mode, Dns.GetHostName(), tcpPort, duplexPort, DateTime.MinValue.AddSeconds(seconds));
        }
    }
}
