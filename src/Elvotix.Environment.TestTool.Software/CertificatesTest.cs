/*
 * Finds certificates in the current user's Personal (My) store whose names match the configured
 * domain name, and reports each one. Matching depends on the descriptor's type: an exact common
 * name, any alternative name, or a wildcard common name. A certificate with no thumbprint, or
 * whose validity range doesn't include the current local time, is reported as a warning and the
 * others as successes. When nothing matches, a single warning is the only message.
 */
namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Humanizer;
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Attributes;

    /// <summary>
    ///     Represents a test checking if the correct SSL certificates are installed in the 'Personal' folder.
    /// </summary>
    [TestInfo("SSL Certificates", Description = "Verifies the SSL certificates installed in the 'Personal' folder")]
    public sealed class CertificatesTest : ParameterizedTestBase<CertificatesTestParameters>
    {
        /// <summary>
        ///     Perform the actual work of the test.
        /// </summary>
        protected override Task ExecuteAsync(CertificatesTestParameters parameters,
                                             CancellationToken          cancellationToken = default)
        {
            CertificateDescriptor[] certificates = GetCertificates(StoreName.My, parameters.DomainName);

            // Returns early so the count message below always reports one or more certificates.
            if (certificates.Length == 0)
            {
                AddWarningMessage($"There are no SSL certificates installed in the 'Personal' folder matching the domain name '{parameters.DomainName}'");

                return Task.CompletedTask;
            }

            AddInformationalMessage(
                $"Found {"SSL certificate".ToQuantity(certificates.Length)} installed in the 'Personal' folder matching the domain name '{parameters.DomainName}'");

            foreach (CertificateDescriptor certificate in certificates)
            {
                // Taken for each certificate, and both bounds are inclusive, so a certificate
                // whose ValidTo equals this instant still counts as valid.
                DateTime now = DateTime.Now;
                bool datesOk = certificate.ValidFrom <= now && certificate.ValidTo >= now;

                StringBuilder messageBuilder = new StringBuilder().AppendLine($"Common name: {certificate.CommonName}")
                                                                  .AppendLine($"Issuer: {certificate.Issuer}")
                                                                  .AppendLine($"Has thumbprint: {(certificate.HasThumbprint ? "Yes" : "No")}")
                                                                  .Append($"Valid from {certificate.ValidFrom:d} to {certificate.ValidTo:d}");

                // Either a missing thumbprint or dates out of range selects the warning; the
                // message text is the same in both branches.
                if (!certificate.HasThumbprint | !datesOk)
                {
                    AddWarningMessage(messageBuilder.ToString());
                }
                else
                {
                    AddSuccessMessage(messageBuilder.ToString());
                }
            }

            return Task.CompletedTask;
        }

        private static CertificateDescriptor[] GetCertificates(StoreName storeName, string fqdn)
        {
            ICertificatesStore store = new CertificatesStore();

            // The store is read at CurrentUser, the default location of
            // CertificatesStore.GetCertificates; ToArray runs the filter once so the length check
            // and the loop share one result.
            return store.GetCertificates(storeName)
                        .Where(certificate => certificate.MatchesFqdn(fqdn))
                        .ToArray();
        }
    }
}
