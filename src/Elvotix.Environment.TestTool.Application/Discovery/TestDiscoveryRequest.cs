using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Application.Settings;

namespace Elvotix.Environment.TestTool.Application.Discovery
{
    /// <summary>
    /// Contains information about test discovery request.
    /// </summary>
    public class TestDiscoveryRequest
    {
        /// <summary>
        /// The settings are required because TestSources and the suite filter both read from them.
        /// </summary>
        public TestDiscoveryRequest(TestSettings testSettings)
        {
            TestSettings = testSettings ?? throw new ArgumentNullException(nameof(testSettings));
        }

        /// <summary>
        /// Gets test settings.
        /// </summary>
        public TestSettings TestSettings { get; }

        /// <summary>
        /// Gets paths for tests.
        /// </summary>
        public IEnumerable<string> TestSources => TestSettings.TestSources;
    }
}
