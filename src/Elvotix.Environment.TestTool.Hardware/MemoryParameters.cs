using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// The test parameters for the Memory hardware test.
    /// </summary>
    public class MemoryParameters : TestParameters
    {
        private double _minMemorySize;

        /// <summary>
        /// Gets or sets the minimum physical memory size.
        /// The value entered id treated as gigabytes (GB).
        /// </summary>
        public double MinMemorySize
        {
            // No default is set in the constructor, so the field starts at 0 and any amount of
            // memory passes until a value is given.
            get => _minMemorySize;
            set => SetProperty(ref _minMemorySize, value);
        }

        /// <inheritdoc />
        protected override ITestParametersValidator CreateValidator()
        {
            // The FluentValidation validator is wrapped so that it can be used through the
            // domain's ITestParametersValidator interface.
            return new TestParametersValidatorFluentAdapter<MemoryParameters>(new MemoryParametersValidator());
        }
    }
}
