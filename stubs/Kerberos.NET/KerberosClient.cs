// Stand-in for Kerberos.NET's KerberosClient (the Kerberos.NET package is not served here). Signing
// in asks a domain controller's Kerberos service for a ticket; that is a sign-in service this
// stand-in does not provide, so Authenticate checks that the keytab holds a key for the principal
// and then always refuses. It never reports a sign-in that did not happen.
using System;
using System.Linq;
using System.Threading.Tasks;
using Kerberos.NET.Credentials;
using Microsoft.Extensions.Logging;

namespace Kerberos.NET.Client
{
    public sealed class KerberosClient : IDisposable
    {
        private readonly string _address;
        private readonly ILogger _logger;

        public KerberosClient(string address, ILoggerFactory loggerFactory)
        {
            _address = address;
            _logger = loggerFactory.CreateLogger<KerberosClient>();
        }

        public Task Authenticate(KeytabCredential credential)
        {
            if (!credential.Keytab.Entries.Any(entry => entry.Principal.FullyQualifiedName == credential.UserName))
            {
                return Task.FromException(new InvalidOperationException($"The keytab holds no key for '{credential.UserName}'."));
            }

            _logger.LogWarning("Kerberos sign-in of {Principal} to {Domain} is not available in this build", credential.UserName, credential.Domain);

            return Task.FromException(new NotSupportedException(
                $"Kerberos sign-in to the domain controller '{_address}' is not available: this build's Kerberos client is a stand-in."));
        }

        public void Dispose()
        {
        }
    }
}
