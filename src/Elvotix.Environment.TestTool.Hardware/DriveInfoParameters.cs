using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// The test parameters for the Disks drives hardware test.
    /// </summary>
    public class DriveInfoParameters : TestParameters
    {
        private double _minFreeSize;
        private double _minSystemDriveSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveInfoParameters"/> class.
        /// </summary>
        public DriveInfoParameters()
        {
            // Set default values:
            MinFreeSize = 100;
            // Both limits are in gigabytes. They are turned into byte sizes with
            // ByteSize.FromGigabytes when the test runs.
            MinSystemDriveSize = 10;
        }

        /// <summary>
        /// The minimum number of GBs free space available on the local (non-system) drives
        /// </summary>
        public double MinFreeSize
        {
            get => _minFreeSize;
            // MinFreeSize is compared strictly against each non-system drive. A drive with exactly
            // this much free space does not count.
            set => SetProperty(ref _minFreeSize, value);

        }

        /// <summary>
        /// The minimum number of GBs free space available on the system drive
        /// </summary>
        public double MinSystemDriveSize
        {
            get => _minSystemDriveSize;
            // MinSystemDriveSize is the minimum free space on the system drive, not its total
            // size. The free space only has to equal this value to pass.
            set => SetProperty(ref _minSystemDriveSize, value);
        }

        /// <inheritdoc />
        protected override ITestParametersValidator CreateValidator()
        {
            return new TestParametersValidatorFluentAdapter<DriveInfoParameters>(new DriveInfoParametersValidator());
        }
    }
}
