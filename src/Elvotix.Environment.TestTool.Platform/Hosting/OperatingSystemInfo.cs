using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    /// <summary>
    /// Contains information about the operating system.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class OperatingSystemInfo : IOperatingSystemInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperatingSystemInfo"/> class.
        /// </summary>
        public OperatingSystemInfo()
        {
            // Reports the operating system's bitness, not the process's, so a 32-bit process on a
            // 64-bit system still gets true.
            Is64BitOperatingSystem = System.Environment.Is64BitOperatingSystem;
            Architecture = RuntimeInformation.OSArchitecture;
        }

        /// <inheritdoc />
        public bool Is64BitOperatingSystem { get; }

        /// <inheritdoc />
        public Architecture Architecture { get; }
    }
}
