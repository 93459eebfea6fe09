using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// The test parameters for the CPU (processor) hardware test.
    /// </summary>
    public class CpuParameters : TestParameters
    {
        private int _minCoresCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="CpuParameters"/> class.
        /// </summary>
        public CpuParameters()
        {
            // Set default values:
            MinCoresCount = 1;
        }

        /// <summary>
        /// The minimum number of CPU cores that are required
        /// </summary>
        public int MinCoresCount
        {
            get => _minCoresCount;
            // SetProperty is given the backing field by reference so the base class can store the
            // new value itself, so assign through this setter and not to the field directly.
            set => SetProperty(ref _minCoresCount, value);

        }

        /// <inheritdoc />
        protected override ITestParametersValidator CreateValidator()
        {
            // Validation of these parameters is carried out by CpuParametersValidator, which is
            // wrapped so that it fits the domain validator interface.
            return new TestParametersValidatorFluentAdapter<CpuParameters>(new CpuParametersValidator());
        }
    }
}
