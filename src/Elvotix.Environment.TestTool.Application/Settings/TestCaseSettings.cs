using System.Diagnostics;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Execution;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Elvotix.Environment.TestTool.Application.Settings
{
    /// <summary>
    /// Represents a data structure that defines configuration to run test.
    /// </summary>
    [DebuggerDisplay("{Id}")]
    public class TestCaseSettings
    {
        /// <summary>
        /// Gets or sets test id.
        /// Id must specify full test name including assembly and namespace.
        /// ex. 'MyTest.SampleTest' or 'MyTest.Namespace.SampleTest'
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets test parameters configuration section.
        /// </summary>
        [JsonIgnore]
        internal IConfigurationSection Parameters { get; set; }

        /// <summary>
        /// Gets or sets test parameter values.
        /// Sets value from <see cref="Parameters"/> when setting test settings.
        /// </summary>
        [JsonProperty("Parameters")]
        public ITestParameters TestParameters { get; set; }
    }
}
