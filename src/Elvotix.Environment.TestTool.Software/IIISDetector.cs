namespace Elvotix.Environment.TestTool.Software
{
    /// <summary>
    ///     Defines the functionality to detect the version of IIS and the enabled features.
    /// </summary>
    public interface IIISDetector
    {
        /// <summary>
        ///     Gets the information about IIS installed on the computer, or <c>null</c> when IIS is not installed.
        /// </summary>
        IISInfo GetInstalledIIS();
    }
}
