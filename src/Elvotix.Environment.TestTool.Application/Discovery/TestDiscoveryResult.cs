using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Domain.Execution;

namespace Elvotix.Environment.TestTool.Application.Discovery
{
    /// <summary>
    /// Contains discovered test cases.
    /// </summary>
    public class TestDiscoveryResult
    {
        /// <summary>
        /// Null is rejected, so a discovery that finds nothing gives an empty sequence.
        /// </summary>
        public TestDiscoveryResult(IEnumerable<TestCase> testCases)
        {
            TestCases = testCases ?? throw new ArgumentNullException(nameof(testCases));
        }

        /// <summary>
        /// Gets discovered test cases.
        /// </summary>
        public IEnumerable<TestCase> TestCases { get; }
    }
}
