// Stand-in for Kerberos.NET's KeytabCredential (the Kerberos.NET package is not served here): the
// name of a principal, the keytab holding its keys, and the domain (realm) it signs in to.
using System;
using Kerberos.NET.Crypto;

namespace Kerberos.NET.Credentials
{
    public sealed class KeytabCredential
    {
        public KeytabCredential(string userName, KeyTable keytab, string domain)
        {
            UserName = userName ?? throw new ArgumentNullException(nameof(userName));
            Keytab = keytab ?? throw new ArgumentNullException(nameof(keytab));
            Domain = domain;
        }

        internal string UserName { get; }

        internal KeyTable Keytab { get; }

        internal string Domain { get; }
    }
}
