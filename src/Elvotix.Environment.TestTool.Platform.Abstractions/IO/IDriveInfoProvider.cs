/*
 * Returns the machine's drives as an array of IDriveInfo.
 */
namespace Elvotix.Environment.TestTool.Platform.IO
{
    public interface IDriveInfoProvider
    {
        IDriveInfo[] GetDrives();
    }
}
