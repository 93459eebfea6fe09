namespace Elvotix.Environment.TestTool.Software
{
    using System.Text.RegularExpressions;

    /// <summary>
    ///     Represents the utilities used to work with domain names.
    /// </summary>
    internal static class DomainNameUtilities
    {
        /// <summary>
        ///     Determines whether the specified host name matches the provided wildcard pattern.
        /// </summary>
        /// <param name="pattern">The wildcard pattern.</param>
        /// <param name="fqdn">The host name.</param>
        /// <remarks>
        ///     The matching algorithm is described here https://en.wikipedia.org/wiki/Wildcard_certificate .
        /// </remarks>
        public static bool MatchesWildcard(string pattern, string fqdn)
        {
            // The regex is built on every call and is never cached.
            Regex wildcard = new Regex(WildcardToRegex(pattern), RegexOptions.IgnoreCase);

            return wildcard.IsMatch(fqdn);
        }

        private static string WildcardToRegex(string pattern)
        {
            // Escaping first makes dots literal, and then each escaped asterisk becomes exactly
            // one label. For example, "*.a.com" matches "x.a.com" but not "a.com" or "x.y.a.com".
            return "^" + Regex.Escape(pattern)
                              .Replace("\\*", "([^.]+)") + "$";
        }
    }
}
