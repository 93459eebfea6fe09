namespace Elvotix.Environment.TestTool.Software
{
    /// <summary>
    ///     Defines the IIS features looked for. Each name equals the value name under the registry key
    ///     Software\Microsoft\InetStp\Components, so renaming a member stops it from being found.
    /// </summary>
    public enum IISFeature
    {
        W3SVC,
        StaticContent,
        DefaultDocument,
        HttpErrors,
        HttpRedirect,
        HttpLogging,
        RequestFiltering,
        BasicAuthentication,
        WindowsAuthentication,
        NetFxExtensibility45,
        ASPNET45,
        ISAPIExtensions,
        ISAPIFilter,
        WebSockets,
        HttpCompressionStatic,
        HttpCompressionDynamic,
        ManagementConsole
    }
}
