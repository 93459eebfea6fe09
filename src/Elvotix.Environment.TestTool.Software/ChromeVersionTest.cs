namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Attributes;
    using Microsoft.Win32;

    /// <summary>
    ///     Represents a test checking the version of Google Chrome browser installed on the computer.
    /// </summary>
    [TestInfo("Chrome version", Description = "Checks the version of the Google Chrome application installed on the computer")]
    public sealed class ChromeVersionTest : TestBase
    {
        /// <summary>
        ///     Perform the actual work of the test.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                string chromePath = GetChromePath();

                if (String.IsNullOrWhiteSpace(chromePath))
                {
                    AddWarningMessage("Not installed", "Google Chrome");

                    return Task.CompletedTask;
                }

                // The registry entry can point at a file that no longer exists, so existence is
                // checked before the version resource is read.
                if (!File.Exists(chromePath))
                {
                    AddWarningMessage("Cannot locate the executable file: it maybe corrupt or missing.",
                                      "Google Chrome");

                    return Task.CompletedTask;
                }

                // For a file with no version resource ProductVersion is null, which interpolates
                // as empty text rather than throwing.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(chromePath);

                StringBuilder messageBuilder = new StringBuilder().AppendLine($"Version: {versionInfo.ProductVersion}")
                                                                  .Append($"Copyright: {versionInfo.LegalCopyright}");
                AddSuccessMessage(messageBuilder.ToString(), "Google Chrome");
            }
            catch (Exception exception) when (!IsCancelledException(exception))
            {
                string error = "Failed to detect the version of Google Chrome.";
                // Unlike the other messages, this one is added without the "Google Chrome"
                // category.
                AddErrorMessage($"{error}{Environment.NewLine}{exception.Message}");
            }

            return Task.CompletedTask;
        }

        private static string GetChromePath()
        {
            // Registry.GetValue returns null when the key is absent, and Convert.ToString turns
            // null into an empty string, so the blank check below covers both a missing key and an
            // empty value; the empty value name reads the key's default value.
            string chromePath = Convert.ToString(Registry.GetValue(
                                                     "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\chrome.exe",
                                                     "",
                                                     null));

            // The per-user entry takes precedence; the machine-wide entry is read only when the
            // per-user one is blank.
            if (String.IsNullOrWhiteSpace(chromePath))
            {
                chromePath = Convert.ToString(Registry.GetValue(
                                                  "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\chrome.exe",
                                                  "",
                                                  null));
            }

            return chromePath;
        }
    }
}
