/*
 * Reads the drive list once, shows every drive in a table, then checks the first drive marked as
 * system against the system minimum and the other drives against the local minimum. Each check
 * adds its own message. An empty drive list, a missing system drive, or no local drive with enough
 * free space gives a warning rather than an error. Parameter sizes are given in gigabytes and are
 * turned into byte sizes before comparing.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using Humanizer.Bytes;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Platform.IO;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// Tests some drive information.
    /// </summary>
    [TestInfo("Disk drives", Description = "Checks the amount of free space on available disk drives")]
    public sealed class DiskDrivesTest : ParameterizedTestBase<DriveInfoParameters>
    {
        private readonly IDriveInfoProvider _driveInfoProvider;

        /// <summary>
        /// Initializes a new instance of <see cref="DiskDrivesTest"/> class.
        /// </summary>
        /// <param name="driveInfoProvider">A provider for drive information.</param>
        /// <exception cref="ArgumentNullException">driveInfoProvider</exception>
        public DiskDrivesTest(IDriveInfoProvider driveInfoProvider)
        {
            _driveInfoProvider = driveInfoProvider ?? throw new ArgumentNullException(nameof(driveInfoProvider));
        }

        /// <inheritdoc />
        protected override Task ExecuteAsync(DriveInfoParameters parameters, CancellationToken cancellationToken = default)
        {
            // The array is read once and shared by the table and both checks.
            var drives = _driveInfoProvider.GetDrives();

            // With no drives only this warning is added, and neither the table nor the size checks
            // run.
            if (drives.Length == 0)
            {
                AddWarningMessage("No available disk drives found");
            }
            else
            {
                DisplayFoundDiskDrives(drives);

                // Only the first drive flagged as system is checked; if none is flagged, null is
                // passed on and TestSystemDrive warns.
                var systemDrive = drives.FirstOrDefault(drive => drive.IsSystem);
                TestSystemDrive(systemDrive, parameters);

                // Every drive flagged as system, not only the first, is left out of the local
                // check.
                var localDrives = drives.Where(drive => !drive.IsSystem).ToArray();
                TestLocalDrives(localDrives, parameters);
            }

            return Task.CompletedTask;
        }

        private void DisplayFoundDiskDrives(IDriveInfo[] drives)
        {
            var messageText = new StringBuilder()
                .Append("Drive\t Size (GB)\t Free (GB)\t Info");

            foreach (var drive in drives)
            {
                // AppendLine comes before each row, so rows follow the header with no trailing
                // line break; sizes show one decimal, for example 476.9.
                messageText.AppendLine().Append(drive.Name + "\t " +
                                                $"{drive.TotalSize.Gigabytes:F1}\t\t " +
                                                $"{drive.AvailableFreeSpace.Gigabytes:F1}\t\t " +
                                                $"{(drive.IsSystem ? "System" : string.Empty)}");
            }

            AddInformationalMessage(messageText.ToString(), "Found disk drives");
        }

        private void TestSystemDrive(IDriveInfo systemDrive, DriveInfoParameters parameters)
        {
            if (systemDrive == null)
            {
                AddWarningMessage("System drive is missing or unavailable");
            }
            else
            {
                // The parameter is in gigabytes; with the default of 10, a system drive with 9.5
                // GB free gives Error and one with 10 GB free gives Success.
                var minSize = ByteSize.FromGigabytes(parameters.MinSystemDriveSize);

                var messageText = new StringBuilder()
                    .AppendLine($"Minimum: {minSize.Humanize("GB")}")
                    .Append($"Available: {systemDrive.AvailableFreeSpace.Humanize("GB")}");

                var messageType = systemDrive.AvailableFreeSpace < minSize
                    ? TestMessageType.Error
                    : TestMessageType.Success;

                AddMessage(messageType, messageText.ToString(), $"System drive ({systemDrive.Name})");
            }
        }

        private void TestLocalDrives(IDriveInfo[] localDrives, DriveInfoParameters parameters)
        {
            if (localDrives.Length == 0)
            {
                AddWarningMessage("No available local disk drives found");
            }
            else
            {
                // Free space must be strictly greater than this minimum: with the default of 100,
                // a drive with 150 GB free is listed and one with exactly 100 GB free is not.
                var minSize = ByteSize.FromGigabytes(parameters.MinFreeSize);
                var drives = localDrives
                    .Where(drive => drive.AvailableFreeSpace > minSize)
                    .ToArray();

                // Drives below the minimum are not named; when none remain, only a warning is
                // added.
                if (drives.Length == 0)
                {
                    AddWarningMessage($"No local disk drives found that have minimum {minSize.Humanize("GB")} free disk space");
                }
                else
                {
                    // One line per passing drive, holding its name and its free space in
                    // gigabytes.
                    var messageText = string.Join(System.Environment.NewLine, drives.Select(drive => $"{drive.Name} ({drive.AvailableFreeSpace.Humanize("GB")})"));
                    var header = $"Found local disk drives that have minimum {minSize.Humanize("GB")} free disk space";

                    AddSuccessMessage(messageText, header);
                }
            }
        }
    }
}
