/*
 * Runs the software checks on the machine that runs the tests, which the assertions take to be
 * Linux with .NET 10, and checks their messages and outcomes. The first test runs every software
 * check discovered from the shipped appsettings.json. The others run single checks with edited
 * parameters, call the certificate matching helpers directly, or validate parameter objects.
 * CreateCertificate makes self-signed RSA certificates with a chosen subject and validity period.
 * The certificate test adds them to the current user's personal store for the length of the test
 * and removes them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Software;
using Xunit;

namespace Elvotix.Environment.TestTool.Tests
{
    public class SoftwareTests
    {
        [Fact]
        public async Task Software_tests_from_appsettings_report_this_linux_machine()
        {
            using var host = TestHost.Create();
            // Keeping only the cases whose test type is in IISTest's assembly selects the software
            // checks from everything discovered.
            var cases = (await host.DiscoverAsync()).Where(testCase => testCase.TestInfo.TestType.Assembly == typeof(IISTest).Assembly).ToArray();

            // Results are keyed by test type so each check can be looked up directly. Two results
            // of the same type would make ToDictionary throw.
            var results = (await host.RunAsync(cases)).TestSuite.ToDictionary(result => result.TestCase.TestInfo.TestType);

            // Discovery must return exactly these five checks, in this order.
            Assert.Equal(new[] { typeof(ActiveDirectoryTest), typeof(CertificatesTest), typeof(ChromeVersionTest), typeof(IISTest), typeof(NetCoreVersionTest) },
                         cases.Select(testCase => testCase.TestInfo.TestType));
            // No domain here: not a controller, no domain, and the directory cannot be asked.
            Assert.Equal(new[] { (TestMessageType.Success, "No"), (TestMessageType.Warning, "The computer does not belong to Active Directory domain."),
                                 (TestMessageType.Error, "Failed to fetch the information about Active Directory users.") },
                         results[typeof(ActiveDirectoryTest)].Messages.Select(message => (message.Type, message.Text)));
            // Among the success and warning messages there is one error, and the whole check ends
            // as Failed.
            Assert.Equal(TestOutcome.Failed, results[typeof(ActiveDirectoryTest)].Outcome);
            // No Windows registry here.
            Assert.Equal(TestOutcome.Failed, results[typeof(ChromeVersionTest)].Outcome);
            Assert.StartsWith("Failed to detect the version of Google Chrome.", results[typeof(ChromeVersionTest)].Messages.Single().Text);
            Assert.Equal(TestOutcome.Failed, results[typeof(IISTest)].Outcome);
            Assert.StartsWith("Failed to detect the enabled features of IIS.", results[typeof(IISTest)].Messages.Single().Text);
            // appsettings.json requires .NET 10, which runs this test.
            Assert.Equal(TestOutcome.Passed, results[typeof(NetCoreVersionTest)].Outcome);
            // The message must contain the version of the runtime that is running the tests.
            Assert.Contains(System.Environment.Version.ToString(), results[typeof(NetCoreVersionTest)].Messages.Single().Text);
            // Only the presence of some message is checked, because the content depends on the
            // certificates installed on the machine.
            Assert.NotEmpty(results[typeof(CertificatesTest)].Messages);
        }

        [Fact]
        public async Task Certificates_matching_the_domain_name_are_found_and_an_expired_one_gives_a_warning()
        {
            // A GUID in the name keeps the domain unique, so no other certificate in the store can
            // match it.
            var domainName = $"elvotix-{Guid.NewGuid():N}.test";
            var now = DateTimeOffset.Now;
            // The first certificate has been valid since yesterday and stays valid for 30 days.
            // The second one expired yesterday.
            var certificates = new[] { CreateCertificate($"CN={domainName}", now.AddDays(-1), now.AddDays(30)),
                                       CreateCertificate($"CN={domainName}", now.AddDays(-30), now.AddDays(-1)) };
            // The test writes to the real current-user store, so the finally block must remove the
            // certificates even when an assertion fails.
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.AddRange(new X509Certificate2Collection(certificates));
            try
            {
                using var host = TestHost.Create();

                var found = await host.RunTestAsync<CertificatesTest, CertificatesTestParameters>(parameters => parameters.DomainName = domainName);
                // Adding "other." in front gives a name that the literal common names do not
                // match, so no certificate is found.
                var none = await host.RunTestAsync<CertificatesTest, CertificatesTestParameters>(parameters => parameters.DomainName = "other." + domainName);

                Assert.Equal(TestOutcome.Warning, found.Outcome);
                // The types are sorted before they are compared, so the order in which the valid
                // and expired certificates are reported does not matter.
                Assert.Equal(new[] { TestMessageType.Information, TestMessageType.Success, TestMessageType.Warning },
                             found.Messages.Select(message => message.Type).OrderBy(type => type));
                // The first message gives the count of matching certificates, and each message
                // after it describes one certificate by its common name.
                Assert.StartsWith("Found 2 SSL certificates", found.Messages.First().Text);
                Assert.All(found.Messages.Skip(1), message => Assert.StartsWith($"Common name: {domainName}", message.Text));
                Assert.Equal(TestOutcome.Warning, none.Outcome);
                Assert.StartsWith("There are no SSL certificates", none.Messages.Single().Text);
            }
            finally
            {
                store.RemoveRange(new X509Certificate2Collection(certificates));
            }
        }

        [Fact]
        public void Common_names_match_literally_or_as_wildcards_of_one_label()
        {
            var now = DateTimeOffset.Now;
            var single = new CertificateDescriptor(CreateCertificate("CN=host.example.test", now, now.AddDays(1)));
            var wildcard = new CertificateDescriptor(CreateCertificate("CN=*.example.test", now, now.AddDays(1)));

            Assert.Equal(CertificateType.SingleDomain, single.Type);
            // Matching ignores case, so "HOST" matches the common name "host".
            Assert.True(single.MatchesFqdn("HOST.example.test"));
            Assert.False(single.MatchesFqdn("a.host.example.test"));
            Assert.Equal(CertificateType.Wildcard, wildcard.Type);
            Assert.True(wildcard.MatchesFqdn("a.example.test"));
            // A wildcard covers exactly one label. Both the bare parent name and a name two labels
            // deep fail to match.
            Assert.False(wildcard.MatchesFqdn("example.test"));
            Assert.False(wildcard.MatchesFqdn("b.a.example.test"));
            // Alternative names go through the same matcher, as literal names or patterns; dots are literal.
            Assert.True(DomainNameUtilities.MatchesWildcard("web.example.test", "Web.Example.test"));
            // Replacing the dot with an x breaks the match, so the pattern's dot does not stand
            // for any character.
            Assert.False(DomainNameUtilities.MatchesWildcard("web.example.test", "webxexample.test"));
            Assert.True(DomainNameUtilities.MatchesWildcard("*.api.example.test", "v1.api.example.test"));
        }

        [Fact]
        public async Task Net_core_version_installed_here_passes_and_one_not_installed_fails()
        {
            using var host = TestHost.Create();

            // Clearing first means only the two versions added here are checked.
            var result = await host.RunTestAsync<NetCoreVersionTest, NetCoreVersionParameters>(parameters =>
            {
                parameters.RequiredVersions.Clear();
                parameters.RequiredVersions.Add(NetCoreVersion.Net100);
                parameters.RequiredVersions.Add(NetCoreVersion.NetCore21);
            });

            // One installed version and one missing version are enough to fail the check.
            Assert.Equal(TestOutcome.Failed, result.Outcome);
            // Versions are reported in the order they were added. Each message's title is the
            // version name, and 10.0 also appears under the .NET Core label.
            Assert.Equal(new[] { (TestMessageType.Success, ".NET Core 10.0"), (TestMessageType.Error, ".NET Core 2.1") },
                         result.Messages.Select(message => (message.Type, message.Title)));
            Assert.Equal("Not installed", result.Messages.Last().Text);
        }

        [Fact]
        public async Task Validators_require_an_existing_keytab_a_version_and_a_domain_name()
        {
            using var host = TestHost.Create();
            // These parameters come from discovery, so they hold the domain name from
            // appsettings.json, which already passes validation.
            var certificates = (CertificatesTestParameters) (await host.DiscoverAsync()).Find<CertificatesTest>().Parameters;
            // A GUID file name in the temp folder gives a keytab path that does not exist yet.
            var keytab = new ActiveDirectoryParameters { KeyTabFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".keytab") };
            var versions = new NetCoreVersionParameters();

            Assert.Contains(keytab.Validate().Errors, error => error.ErrorMessage == "The Keytab file does not exist.");
            // A new NetCoreVersionParameters starts with no required versions, so validation gives
            // exactly one error.
            Assert.Equal("At least one version of .NET Core must be selected.", versions.Validate().Errors.Single().ErrorMessage);
            Assert.True(certificates.Validate().IsValid);
            // A domain name made only of whitespace counts as missing.
            certificates.DomainName = " ";
            Assert.False(certificates.Validate().IsValid);

            // Writing the file makes the keytab path exist, which turns the failing keytab rule
            // into a passing one.
            File.WriteAllBytes(keytab.KeyTabFile, new byte[] { 5, 2 });
            versions.RequiredVersions.Add(NetCoreVersion.Net80);
            try
            {
                Assert.True(keytab.Validate().IsValid);
                Assert.True(versions.Validate().IsValid);
            }
            finally
            {
                // The temporary keytab is deleted even if an assertion above fails.
                File.Delete(keytab.KeyTabFile);
            }
        }

        private static X509Certificate2 CreateCertificate(string subject, DateTimeOffset notBefore, DateTimeOffset notAfter)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // The key is disposed on return. The certificate is loaded again from RawData, which
            // holds only the certificate itself, so it carries no private key.
            return X509CertificateLoader.LoadCertificate(request.CreateSelfSigned(notBefore, notAfter).RawData);
        }
    }
}
