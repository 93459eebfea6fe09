/*
 * Turns a TestCase into a runnable ITest by creating an instance of the case's test type through
 * IActivator. For parameterized cases it also assigns the case's parameters to a Parameters
 * property found by reflection. Any failure is logged as a warning and rethrown as a TestException
 * wrapping the original, which DefaultTestRunner then reports as a failed test.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Common.Extensions;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Microsoft.Extensions.Logging;

using static Elvotix.Environment.TestTool.Application.Logging.LoggingEvents;

namespace Elvotix.Environment.TestTool.Application.Execution
{
    /// <summary>
    /// Serves operation to create tests.
    /// </summary>
    public class TestFactory : ITestFactory
    {
        private readonly IActivator _activator;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestFactory"/> class.
        /// </summary>
        /// <param name="activator">Service to create test instances.</param>
        /// <param name="logger">Service to log messages.</param>
        public TestFactory(IActivator activator, ILogger<TestFactory> logger)
        {
            _activator = activator ?? throw new ArgumentNullException(nameof(activator));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Gets service to log messages.
        /// </summary>
        protected ILogger<TestFactory> Logger { get; }

        /// <inheritdoc />
        public virtual ITest Create(TestCase testCase)
        {
            Logger.LogDebug(CreateTestStarting, "Starting to create test '{Test}'", testCase.TestInfo.Id);

            try
            {
                // The cast throws if the created type does not implement ITest, and that exception
                // is wrapped below like any other.
                var testInstance = (ITest) _activator.CreateInstance(testCase.TestInfo.TestType);

                if (testCase.TestInfo.IsParameterized)
                {
                    var genericType = testInstance.GetType().ExtractGenericType(typeof(IParameterizedTest<>));
                    var property = genericType.GetProperty(nameof(IParameterizedTest<object>.Parameters));
                    // When no Parameters property is found, nothing is assigned and creation still
                    // succeeds.
                    property?.SetValue(testInstance, testCase.Parameters);
                }

                Logger.LogDebug(CreateTestCompleted, "The creation of test '{Test}' is completed", testCase.TestInfo.Id);
                return testInstance;
            }
            catch (Exception exception)
            {
                Logger.LogWarning(CreateTestFailed, exception, "Failed to create test '{Test}'", testCase.TestInfo.Id);

                // The original exception is kept as the inner exception, and only this outer
                // message reaches the test result.
                throw new TestException("Failed to initialize test '" + testCase.TestInfo.Id + "'", exception);
            }
        }
    }
}
