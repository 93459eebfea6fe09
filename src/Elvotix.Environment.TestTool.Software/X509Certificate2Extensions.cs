namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using Elvotix.Environment.TestTool.Common.Extensions;

    /// <summary>
    ///     Represents the extensions for the the <see cref="X509Certificate2" /> class.
    /// </summary>
    internal static class X509Certificate2Extensions
    {
        /// <summary>
        ///     SubjectAlternativeName (OID 2.5.29.17).
        /// </summary>
        public const string SubjectAlternativeNameExtensionOid = "2.5.29.17";

        /// <summary>
        ///     Gets the extension associated with an ASN.1 object identifier (OID).
        /// </summary>
        /// <param name="certificate">The SSL certificate.</param>
        /// <param name="oid">The object identifier.</param>
        public static X509Extension GetExtensionByOid(this X509Certificate2 certificate, string oid)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            X509ExtensionEnumerator enumerator = certificate.Extensions.GetEnumerator();

            while (enumerator.MoveNext())
            {
                X509Extension extension = enumerator.Current;

                // The comparison is ordinal and exact on the dotted OID string. The first matching
                // extension wins, and null is returned when none matches.
                if (String.Equals(extension.Oid.Value, oid, StringComparison.Ordinal))
                {
                    return extension;
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the subject alternative name extension.
        /// </summary>
        /// <param name="certificate">The SSL certificate.</param>
        public static X509Extension GetSubjectAlternativeNameExtension(this X509Certificate2 certificate)
        {
            return GetExtensionByOid(certificate, SubjectAlternativeNameExtensionOid);
        }

        /// <summary>
        ///     Gets the collection of domain names the current certificate can be used for.
        /// </summary>
        /// <param name="certificate">The SSL certificate.</param>
        public static IEnumerable<string> GetSubjectAlternativeNames(this X509Certificate2 certificate)
        {
            // The pattern depends on the text produced by X509Extension.Format. Entries of any
            // other kind, or any other wording, are skipped.
            Regex sanRegex = new Regex("^(DNS Name|IP Address)=(.*)$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            X509Extension sanExtension = certificate.GetSubjectAlternativeNameExtension();

            // A certificate without this extension yields an empty sequence, which the descriptor
            // then treats as not being multi-domain.
            if (sanExtension == null)
            {
                yield break;
            }

            // The multi-line format puts one name per line, for example "DNS Name=host.example",
            // from which the value after "=" is taken.
            IEnumerable<string> lines = sanExtension.Format(multiLine: true).Lines(removeEmptyLines: true);

            foreach (string line in lines)
            {
                Match match = sanRegex.Match(line);

                // Matches with a blank value are dropped, so every name returned is non-empty.
                if (match.Success && match.Groups.Count > 2 && !string.IsNullOrWhiteSpace(match.Groups[2].Value))
                {
                    yield return match.Groups[2].Value;
                }
            }
        }
    }
}
