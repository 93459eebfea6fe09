/*
 * Reads IIS installation data from the local machine registry: a version from the InetStp key and
 * the enabled features from its Components subkey. When no version can be built, features are not
 * read and GetInstalledIIS returns null instead of an IISInfo.
 */
namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;

    /// <summary>
    ///     Represents the class which detects the version of IIS and the enabled features.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class IISDetector : IIISDetector
    {
        /// <summary>
        ///     Gets the information about IIS installed on the computer.
        /// </summary>
        public IISInfo GetInstalledIIS()
        {
            Version version = GetIISVersion();

            if (version == null)
            {
                return null;
            }

            IISFeature[] features = GetEnabledFeatures();

            return new IISInfo(version, features);
        }

        private static Version GetIISVersion()
        {
            const string registryKey = "Software\\Microsoft\\InetStp";

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey))
            {
                if (key != null)
                {
                    string installPath = key.GetValue("InstallPath") as string;
                    // The as int? cast yields null unless the value is stored as a DWORD, so a
                    // string-typed version counts as missing.
                    int? majorVersion = key.GetValue("MajorVersion") as int?;
                    int? minorVersion = key.GetValue("MinorVersion") as int?;

                    // All three values are required; InstallPath alone, or versions without it,
                    // return null as if IIS were absent.
                    if (!String.IsNullOrWhiteSpace(installPath) && majorVersion != null && minorVersion != null)
                    {
                        return new Version(majorVersion.GetValueOrDefault(), minorVersion.GetValueOrDefault());
                    }
                }

                return null;
            }
        }

        private static IISFeature[] GetEnabledFeatures()
        {
            const string registryKey = "Software\\Microsoft\\InetStp\\Components";
            List<IISFeature> features = new List<IISFeature>();

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey))
            {
                if (key != null)
                {
                    // Each IISFeature member name is looked up as a value name, so the enum names
                    // must match the registry value names exactly.
                    foreach (IISFeature feature in Enum.GetValues(typeof(IISFeature)))
                    {
                        // A missing value returns the default -1 and non-int values fail the
                        // pattern, so only a DWORD equal to 1 marks a feature as enabled. Example:
                        // W3SVC=1 is added; W3SVC=0 or no W3SVC value is not.
                        if (key.GetValue(feature.ToString(), -1) is int value && value == 1)
                        {
                            features.Add(feature);
                        }
                    }
                }

                // A missing Components key gives an empty array rather than null, which the
                // IISInfo constructor accepts.
                return features.ToArray();
            }
        }
    }
}
