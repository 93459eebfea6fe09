using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Elvotix.Environment.TestTool.Platform.IO
{
    /// <summary>
    /// Provides named platform specific default applications that can be used for opening files and starting processes.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class FileOpener : IFileOpener
    {
        /// <summary>
        /// Allows the user to perform basic file management tasks in the Windows file system.
        /// </summary>
        public const string Explorer = "explorer.exe";

        /// <inheritdoc />
        public void Open(string fileName, string arguments = null)
        {
            // Path is quoted so spaces stay one argument. Arguments are ignored and fileName must
            // not contain quotes itself.
            Process.Start(new ProcessStartInfo
            {
                FileName = Explorer,
                Arguments = "\"" + fileName + "\"",
            });
        }
    }
}
