/*
 * Turns a discovery request into numbered test cases. Each test source is treated as an assembly
 * name and loaded through the assembly loader, and every type that TestInfo.IsTest accepts is
 * collected. If the settings list a test suite, only the tests it names are kept. Each kept test
 * becomes a TestCase whose parameters are created by the activator and bound from configuration.
 * All work runs synchronously before a completed task is returned. Failures to load an assembly or
 * to resolve parameters are logged as warnings and skipped instead of thrown, so one bad source or
 * test does not stop discovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Platform.Runtime;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using static Elvotix.Environment.TestTool.Application.Logging.LoggingEvents;

namespace Elvotix.Environment.TestTool.Application.Discovery
{
    /// <inheritdoc cref="ITestDiscoverer"/>
    public class TestDiscoverer : ITestDiscoverer
    {
        private readonly IAssemblyLoader _assemblyLoader;
        private readonly IActivator _activator;
        private readonly ILogger<TestDiscoverer> _logger;

        /// <summary>
        /// Any null dependency throws ArgumentNullException here.
        /// </summary>
        public TestDiscoverer(IAssemblyLoader assemblyLoader, IActivator activator, ILogger<TestDiscoverer> logger)
        {
            _assemblyLoader = assemblyLoader ?? throw new ArgumentNullException(nameof(assemblyLoader));
            _activator = activator ?? throw new ArgumentNullException(nameof(activator));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <inheritdoc/>
        public Task<TestDiscoveryResult> DiscoverAsync(TestDiscoveryRequest request, CancellationToken cancellationToken = default)
        {
            var testCases = new List<TestCase>();

            // A null source list gives an empty result rather than an error.
            if (request.TestSources is not null)
            {
                // Materialising here runs FindAvailableTests once per source, because
                // FilterAvailableTests scans the collection again for every suite entry.
                var availableTests = request.TestSources
                    .SelectMany(FindAvailableTests)
                    .ToArray();

                // Order is the one-based position after filtering. With a suite listing B then A,
                // B gets Order 1 and A gets Order 2. Without a suite, the order follows source
                // order and then GetTypes order.
                var discoveredTestCases = FilterAvailableTests(availableTests, request)
                    .Select((testInfo, index) => new TestCase(testInfo)
                    {
                        Parameters = ResolveTestParameters(testInfo, request.TestSettings),
                        Order = index + 1
                    });

                // The projection above is lazy, so parameter resolution and the activator calls
                // happen during this AddRange.
                testCases.AddRange(discoveredTestCases);
            }

            return Task.FromResult(new TestDiscoveryResult(testCases));
        }

        /// <summary>
        /// Finds all available tests in the given assembly.
        /// </summary>
        /// <param name="testSource">Assembly to scan for tests.</param>
        /// <returns>A list of discovered tests.</returns>
        private List<TestInfo> FindAvailableTests(string testSource)
        {
            var discoveredTests = new List<TestInfo>();

            _logger.LogDebug(DiscoveryAssemblyStarting, "Starting to discover tests in assembly '{Assembly}'", testSource);

            // A failed load returns an empty list, so the remaining sources are still scanned.
            if (TryLoadAssembly(testSource, out var assembly))
            {
                // One category info is built per assembly and shared by every test found in it.
                var testCategoryInfo = new TestCategoryInfo(assembly);
                // GetTypes throws if a type in the assembly cannot be loaded, for example when a
                // dependency is missing; the types that did load are still scanned.
                Type[] assemblyTypes;
                try
                {
                    assemblyTypes = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    _logger.LogWarning(DiscoveryAssemblyFailed, exception, "Failed to load some types of assembly '{Assembly}'", testSource);
                    // Entries in Types are null where a type failed to load, so only the non-null
                    // entries are kept.
                    assemblyTypes = exception.Types.Where(type => type is not null).ToArray();
                }

                foreach (var type in assemblyTypes)
                {
                    if (TestInfo.IsTest(type))
                    {
                        discoveredTests.Add(new TestInfo(type, testCategoryInfo));
                    }
                }

                _logger.LogDebug(DiscoveryAssemblyCompleted, "Discovery of tests in assembly '{Assembly}' is completed", testSource);
            }
            else
            {
                _logger.LogDebug(DiscoveryAssemblyFailed, "Failed to discover tests in assembly '{Assembly}'", testSource);
            }

            return discoveredTests;
        }

        /// <summary>
        /// Tries to load the specified assembly.
        /// </summary>
        /// <param name="testSource">Assembly source to load.</param>
        /// <param name="assembly">Loaded assembly.</param>
        /// <returns>True if assembly was loaded; otherwise false.</returns>
        private bool TryLoadAssembly(string testSource, out Assembly assembly)
        {
            assembly = null;

            _logger.LogDebug(DiscoveryAssemblyLoadStarting, "Starting to load assembly '{Assembly}'", testSource);

            try
            {
                // The source string is parsed as an assembly name rather than a file path. A
                // malformed name throws here and is handled by the catch below.
                var assemblyName = new AssemblyName(testSource);
                assembly = _assemblyLoader.LoadFromAssemblyName(assemblyName);

                _logger.LogDebug(DiscoveryAssemblyLoadCompleted, "Loading of assembly '{Assembly}' is completed", testSource);
            }
            catch (Exception exception)
            {
                _logger.LogWarning(DiscoveryAssemblyLoadFailed, exception, "Failed to load assembly '{Assembly}'", testSource);
            }

            // Success depends only on a non-null assembly, so a loader that returns null also
            // counts as a failure.
            return assembly != null;
        }

        /// <summary>
        /// It resolves test parameters.
        /// </summary>
        /// <param name="testInfo">Test info for which parameters should be created.</param>
        /// <param name="testSettings">Session test settings.</param>
        /// <returns>An instance of test parameters (if test has them).</returns>
        private ITestParameters ResolveTestParameters(TestInfo testInfo, TestSettings testSettings)
        {
            ITestParameters testParameters = null;

            try
            {
                // Tests with no parameters type leave Parameters null.
                if (testInfo.ParametersType is not null)
                {
                    _logger.LogDebug(DiscoveryTestParametersStarting, "Starting to resolve test parameters for test '{Test}'", testInfo.Id);

                    // The parameters type is created with no constructor arguments.
                    testParameters = (ITestParameters)_activator.CreateInstance(testInfo.ParametersType);

                    var parametersConfigurationSection = testSettings.GetTestParametersConfiguration(testInfo);
                    // Without a configuration section, the instance keeps its default property
                    // values.
                    if (parametersConfigurationSection is not null)
                    {
                        parametersConfigurationSection.Bind(testParameters);
                    }

                    _logger.LogDebug(DiscoveryTestParametersCompleted, "Resolving of test parameters for test '{Test}' is completed", testInfo.Id);
                }
            }
            catch (Exception exception)
            {
                // If Bind throws after creation, the partly bound instance is still returned. A
                // failed creation or cast returns null.
                _logger.LogWarning(DiscoveryTestParametersFailed, exception, "Failed to resolve test parameters for test '{Test}'", testInfo.Id);
            }

            return testParameters;
        }

        /// <summary>
        /// Filters available tests that will actually be used and returns the filtered collection.
        /// </summary>
        /// <param name="availableTests">Available tests.</param>
        /// <param name="request">Test discovery request.</param>
        /// <returns>Filtered test info's.</returns>
        private IEnumerable<TestInfo> FilterAvailableTests(IReadOnlyCollection<TestInfo> availableTests, TestDiscoveryRequest request)
        {
            var filteredTests = new List<TestInfo>(availableTests.Count);

            // A null suite keeps every available test. A suite that is present but empty keeps
            // none.
            if (request.TestSettings.TestSuite is null)
            {
                filteredTests.AddRange(availableTests);
            }
            else
            {
                foreach (var testCaseSettings in request.TestSettings.TestSuite)
                {
                    // Ids match case-insensitively and the first match wins, so a duplicate id
                    // resolves to the earliest source. A suite entry listed twice adds the same
                    // test twice.
                    var matchingTestInfo = availableTests
                        .FirstOrDefault(testInfo => string.Equals(testInfo.Id, testCaseSettings.Id, StringComparison.InvariantCultureIgnoreCase));

                    if (matchingTestInfo is not null)
                    {
                        filteredTests.Add(matchingTestInfo);
                    }
                    else
                    {
                        // Unmatched suite entries are dropped, and this warning carries no event
                        // id.
                        _logger.LogWarning("Failed to find matching test with Id '{Id}'", testCaseSettings.Id);
                    }
                }
            }

            return filteredTests;
        }
    }
}
