/*
 * Captures, once at construction, the application's base directory without a trailing separator,
 * along with the entry assembly's product name and product version, falling back to empty strings.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    /// <summary>
    /// Holds information about the application.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ApplicationInfo : IApplicationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInfo"/> class.
        /// </summary>
        public ApplicationInfo()
        {
            BasePath = GetAppBasePath();
            var entryAssemblyInfo = GetEntryAssemblyVersionInfo();
            Name = entryAssemblyInfo?.ProductName ?? string.Empty;
            Version = entryAssemblyInfo?.ProductVersion ?? string.Empty;
        }

        /// <inheritdoc />
        public string BasePath { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public string Version { get; }

        private static string GetAppBasePath()
        {
            var result = AppContext.BaseDirectory;
            // For example, a base directory ending in "\bin\" becomes "...\bin". WmiHelpers can
            // then append it to PATH without a doubled separator.
            if (result.EndsWith(Path.DirectorySeparatorChar))
            {
                result = result.TrimEnd(Path.DirectorySeparatorChar);
            }
            return result;
        }

        private static FileVersionInfo GetEntryAssemblyVersionInfo()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            // When no managed entry assembly exists, this returns null, which leaves Name and
            // Version empty.
            return entryAssembly == null ? null : FileVersionInfo.GetVersionInfo(entryAssembly.Location);
        }
    }
}
