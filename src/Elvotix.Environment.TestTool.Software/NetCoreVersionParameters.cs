namespace Elvotix.Environment.TestTool.Software
{
    using System.Collections.Generic;
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Validation;
    using Elvotix.Environment.TestTool.TestUtilities;

    /// <summary>
    ///     Defines the parameters of <see cref="NetCoreVersionTest" />.
    /// </summary>
    public sealed class NetCoreVersionParameters : TestParameters
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NetCoreVersionParameters" /> class.
        /// </summary>
        public NetCoreVersionParameters()
        {
            // The list is created empty and the property has no setter. Callers add versions to
            // this instance, and validation rejects it while it stays empty.
            RequiredVersions = new List<NetCoreVersion>();
        }

        /// <summary>
        ///     Gets the collection of the required versions of .NET Core.
        /// </summary>
        public IList<NetCoreVersion> RequiredVersions { get; }

        /// <summary>
        ///     Creates the <see cref="ITestParametersValidator" /> instance used to validate the current parameters.
        /// </summary>
        protected override ITestParametersValidator CreateValidator()
        {
            NetCoreVersionParametersValidator validator = new NetCoreVersionParametersValidator();

            return new TestParametersValidatorFluentAdapter<NetCoreVersionParameters>(validator);
        }
    }
}
