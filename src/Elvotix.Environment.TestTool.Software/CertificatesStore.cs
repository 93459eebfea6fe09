namespace Elvotix.Environment.TestTool.Software
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    ///     Represents a set of SSL certificates installed on the computer.
    /// </summary>
    internal sealed class CertificatesStore : ICertificatesStore
    {
        /// <summary>
        ///     Gets the collection of certificates installed in the specified store.
        /// </summary>
        /// <param name="storeName">The name of the store.</param>
        /// <param name="location">The location of the store.</param>
        public IEnumerable<CertificateDescriptor> GetCertificates(
            StoreName storeName = StoreName.My,
            StoreLocation location = StoreLocation.CurrentUser)
        {
            // The store is disposed when the block exits. The list is materialized inside it so
            // the descriptors are built while the store is still open.
            using (X509Store store = new X509Store(storeName, location))
            {
                // OpenExistingOnly throws instead of creating a store that does not exist.
                store.Open(OpenFlags.OpenExistingOnly);

                return store.Certificates.OfType<X509Certificate2>()
                            .Select(certificate => new CertificateDescriptor(certificate))
                            .ToList();
            }
        }
    }
}
