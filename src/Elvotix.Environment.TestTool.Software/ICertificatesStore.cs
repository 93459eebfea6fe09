namespace Elvotix.Environment.TestTool.Software
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    ///     Defines a set of SSL certificates installed on the computer.
    /// </summary>
    internal interface ICertificatesStore
    {
        /// <summary>
        ///     Gets the collection of certificates installed in the specified store.
        /// </summary>
        /// <param name="storeName">The name of the store.</param>
        /// <param name="location">The location of the store.</param>
        IEnumerable<CertificateDescriptor> GetCertificates(
            StoreName storeName = StoreName.My,
            StoreLocation location = StoreLocation.CurrentUser);
    }
}
