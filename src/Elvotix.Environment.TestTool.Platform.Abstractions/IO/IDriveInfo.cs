/*
 * Describes a drive: its name, total and free space as ByteSize, and whether it is the system
 * drive.
 */
using Humanizer.Bytes;
using System;

namespace Elvotix.Environment.TestTool.Platform.IO
{
    public interface IDriveInfo
    {
        String Name { get; }
        ByteSize TotalSize { get; }
        ByteSize AvailableFreeSpace { get; }
        Boolean IsSystem { get; }
    }
}
