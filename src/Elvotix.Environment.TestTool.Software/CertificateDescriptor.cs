namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    ///     Represents a descriptor of a SSL certificate.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{CommonName}")]
    internal sealed class CertificateDescriptor
    {
        /// <summary>
        /// The presence of this character in the common name marks a certificate as Wildcard, but
        /// only when it has no alternative names.
        /// </summary>
        private const string Wildcard = "*";

        /// <summary>
        ///     Initializes a new instance of the <see cref="CertificateDescriptor" /> class.
        /// </summary>
        /// <param name="certificate">The SSL certificate.</param>
        public CertificateDescriptor(X509Certificate2 certificate)
        {
            Certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
            Initialize(certificate);
        }

        /// <summary>
        ///     Gets the SSL certificate.
        /// </summary>
        public X509Certificate2 Certificate { get; }

        /// <summary>
        ///     Gets the common name.
        /// </summary>
        public string CommonName { get; private set; }

        /// <summary>
        ///     Gets the issuer of the certificate.
        /// </summary>
        public string Issuer { get; private set; }

        /// <summary>
        ///     Gets the collection of domain names the certificate can be used for.
        /// </summary>
        public IReadOnlyCollection<string> AlternativeNames { get; private set; }

        /// <summary>
        ///     Gets the type of the <see cref="X509Certificate2" /> instance.
        /// </summary>
        public CertificateType Type { get; private set; }

        /// <summary>
        ///     Gets the earliest date of validity.
        /// </summary>
        public DateTime ValidFrom { get; private set; }

        /// <summary>
        ///     Gets the latest date of validity.
        /// </summary>
        public DateTime ValidTo { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether the certificate has a thumbprint.
        /// </summary>
        public bool HasThumbprint { get; private set; }

        /// <summary>
        ///     Determines whether the current certificate matches the specified host name.
        /// </summary>
        /// <param name="fqdn">The host name.</param>
        public bool MatchesFqdn(string fqdn)
        {
            bool isMatch = false;

            // An unknown Type falls through every case and never matches.
            switch (Type)
            {
                case CertificateType.SingleDomain:
                    // Single-domain certificates compare the whole name literally, ignoring case,
                    // with no wildcard handling.
                    isMatch = String.Equals(CommonName, fqdn, StringComparison.OrdinalIgnoreCase);

                    break;
                case CertificateType.MultiDomain:
                    // Alternative names go through the wildcard matcher, so both a literal "a.b"
                    // and a pattern like "*.b" match correctly.
                    isMatch = AlternativeNames.Any(name => DomainNameUtilities.MatchesWildcard(name, fqdn));

                    break;
                case CertificateType.Wildcard:
                    isMatch = DomainNameUtilities.MatchesWildcard(CommonName, fqdn);

                    break;
            }

            return isMatch;
        }

        private void Initialize(X509Certificate2 certificate)
        {
            // Null names become empty strings, so the Contains call in the type check below cannot
            // throw.
            CommonName = certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false) ?? String.Empty;
            Issuer = certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: true) ?? String.Empty;
            ValidFrom = certificate.NotBefore;
            ValidTo = certificate.NotAfter;
            HasThumbprint = !String.IsNullOrWhiteSpace(certificate.Thumbprint);
            // The alternative names are materialized once into an array. The Length check and the
            // stored collection then share one enumeration of the lazy iterator.
            string[] alternativeNames = certificate.GetSubjectAlternativeNames().ToArray();
            AlternativeNames = alternativeNames;

            // Alternative names take precedence over the common name. A certificate with any
            // alternative name is matched only against those names.
            if (alternativeNames.Length > 0)
            {
                Type = CertificateType.MultiDomain;
            }
            else if (CommonName.Contains(Wildcard))
            {
                Type = CertificateType.Wildcard;
            }
            else
            {
                Type = CertificateType.SingleDomain;
            }
        }
    }
}
