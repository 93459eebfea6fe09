namespace Elvotix.Environment.TestTool.Software
{
    /// <summary>
    ///     Defines the kinds of SSL certificates, which decide how a host name is matched.
    /// </summary>
    internal enum CertificateType
    {
        SingleDomain,
        MultiDomain,
        Wildcard
    }
}
