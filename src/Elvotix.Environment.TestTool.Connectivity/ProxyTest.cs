/*
 * Reads the current user's Windows Internet Settings registry key and reports one informational
 * message describing the LAN proxy. The message says whether the proxy is enabled, and if so it
 * adds the server address and whether bypass entries exist. No message is added when the key
 * cannot be opened.
 */
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Microsoft.Win32;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Connectivity
{
    [TestInfo("Proxy configuration", Description = "Checks whether the proxy is configured for LAN connections")]
    public sealed class ProxyTest : TestBase
    {
        protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            using RegistryKey internetSettingsKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
            if (internetSettingsKey != null)
            {
                // If the value is missing, the default of -1 applies. If the value is not an
                // integer, the cast yields null. Either way the proxy counts as disabled; only
                // exactly 1 enables it.
                int? proxyEnable = internetSettingsKey.GetValue("ProxyEnable", -1) as int?;
                bool isProxyEnabled = proxyEnable == 1;

                var message = new StringBuilder();
                message.Append("Configured: " + (isProxyEnabled ? "Yes" : "No"));

                if (isProxyEnabled)
                {
                    string proxyServerValue = internetSettingsKey.GetValue("ProxyServer", null) as string;
                    string proxyOverrideValue = internetSettingsKey.GetValue("ProxyOverride", null) as string;

                    // When enabled, the output looks like "Configured: Yes", then "Address: "
                    // followed by ProxyServer, then the bypass line. Any non-blank ProxyOverride
                    // list counts as "Yes", not only local-address entries.
                    message.AppendLine()
                         .AppendLine("Address: " + proxyServerValue)
                         .Append("Bypass proxy server for local addresses: " + (string.IsNullOrWhiteSpace(proxyOverrideValue) ? "No" : "Yes"));
                }

                AddInformationalMessage(message.ToString(), "Proxy server");
            }
            return Task.CompletedTask;
        }
    }
}
