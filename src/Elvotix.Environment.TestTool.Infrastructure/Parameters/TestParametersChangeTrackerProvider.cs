/*
 * Creates a change tracker for a test parameters object. Each call builds a new tracker with its
 * own copy and mapper configuration.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Application.Parameters;
using Elvotix.Environment.TestTool.Domain;

namespace Elvotix.Environment.TestTool.Infrastructure.Parameters
{
    public class TestParametersChangeTrackerProvider : ITestParametersChangeTrackerProvider
    {
        private readonly IActivator _activator;

        public TestParametersChangeTrackerProvider(IActivator activator)
        {
            _activator = activator ?? throw new ArgumentNullException(nameof(activator));
        }
        
        public ITestParametersChangeTracker Track(ITestParameters testParameters)
        {
            // The shared activator lets each tracker create its working copy through the
            // container.
            return new TestParametersChangeTracker(testParameters, _activator);
        }
    }
}
