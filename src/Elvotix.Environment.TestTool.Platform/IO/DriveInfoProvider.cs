/*
 * Lists only drives that are ready and fixed. Each one is wrapped in an adapter that copies its
 * name and sizes at creation time and marks whether it holds the system directory. Later changes
 * in free space are not reflected in an adapter that already exists.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Humanizer.Bytes;

namespace Elvotix.Environment.TestTool.Platform.IO
{
    [ExcludeFromCodeCoverage]
    public sealed class DriveInfoProvider : IDriveInfoProvider
    {
        public IDriveInfo[] GetDrives()
        {
            return DriveInfo.GetDrives()
                .Where(drive => drive.IsReady && drive.DriveType == DriveType.Fixed)
                .Select(drive => new DriveInfoAdapter(drive)).ToArray();
        }

        private sealed class DriveInfoAdapter : IDriveInfo
        {
            /// <summary>
            /// Computed once per process as the root of the system directory, for example "C:\".
            /// </summary>
            private static readonly string SystemDriveLetter = Path.GetPathRoot(System.Environment.SystemDirectory);
            public DriveInfoAdapter(DriveInfo driveInfo)
            {
                if (driveInfo == null)
                {
                    throw new ArgumentNullException(nameof(driveInfo));
                }

                Name = driveInfo.Name;
                TotalSize = ByteSize.FromBytes(driveInfo.TotalSize);
                AvailableFreeSpace = ByteSize.FromBytes(driveInfo.AvailableFreeSpace);
                // The comparison is ordinal, so it matches only when the drive name equals the
                // system root exactly, with the same case and trailing separator.
                IsSystem = string.Equals(driveInfo.Name, SystemDriveLetter, StringComparison.Ordinal);
            }
            public string Name { get; }

            public ByteSize TotalSize { get; }

            public ByteSize AvailableFreeSpace { get; }

            public bool IsSystem { get; }
        }
    }
}
