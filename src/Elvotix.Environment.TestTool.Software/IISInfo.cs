namespace Elvotix.Environment.TestTool.Software
{
    using System;

    /// <summary>
    ///     Represents the installation information about IIS.
    /// </summary>
    public sealed class IISInfo
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="IISInfo" /> class.
        /// </summary>
        /// <param name="version">The IIS version.</param>
        /// <param name="features">An array of enabled IIS features.</param>
        public IISInfo(Version version, IISFeature[] features)
        {
            Version = version ?? throw new ArgumentNullException(nameof(version));
            // Null is rejected but an empty array is allowed. An empty array means IIS is
            // installed with no enabled features.
            Features = features ?? throw new ArgumentNullException(nameof(features));
        }

        /// <summary>
        ///     Gets the IIS version.
        /// </summary>
        public Version Version { get; }

        /// <summary>
        ///     Gets an array of enabled IIS features.
        /// </summary>
        public IISFeature[] Features { get; }
    }
}
