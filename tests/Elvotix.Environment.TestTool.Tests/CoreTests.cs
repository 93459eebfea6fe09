/*
 * Drives the core of the tool through a TestHost whose settings JSON is rewritten by a callback,
 * mostly HardwareOnly. The tests check that discovery follows suite order, that a test source
 * which cannot load is skipped, and that the sequential and the parallel runner reach outcomes.
 * They also cover cancellation, a test that throws, the track-accept-save cycle for edited
 * parameters, and the exception policy. ThrowingTest is found by discovery because one test adds
 * this assembly to TestSources.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;
using Elvotix.Environment.TestTool.Application.Execution;
using Elvotix.Environment.TestTool.Application.Parameters;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Hardware;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Elvotix.Environment.TestTool.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Keeps the Hardware plug-in and its suite entries of the shipped settings.
        /// </summary>
        private static void HardwareOnly(JObject settings, bool runInParallel = false)
        {
            settings["RunInParallel"] = runInParallel;
            settings["TestSources"] = new JArray(typeof(CpuTest).Assembly.GetName().Name);
            // The dot after the namespace keeps out entries of other namespaces that only begin
            // with the same text. Filtering in place keeps the suite order of the remaining
            // entries.
            settings["TestSuite"] = new JArray(settings["TestSuite"].Where(entry => entry["Id"].ToString().StartsWith(typeof(CpuTest).Namespace + ".")));
        }

        [Fact]
        public async Task Discovery_follows_the_suite_order_and_binds_its_parameters()
        {
            using var host = TestHost.Create(settings => HardwareOnly(settings));

            var testCases = await host.DiscoverAsync();

            Assert.Equal(new[] { typeof(CpuTest), typeof(MemoryTest), typeof(DiskDrivesTest) }, testCases.Select(testCase => testCase.TestInfo.TestType));
            // Order is numbered from 1 following the suite order in the settings.
            Assert.Equal(new[] { 1, 2, 3 }, testCases.Select(testCase => testCase.Order));
            Assert.Equal("Hardware", Assert.Single(testCases.Select(testCase => testCase.TestInfo.Category).Distinct()).Title);
            // Checks that configured values reach the typed parameter objects of each case.
            Assert.Equal(2, ((CpuParameters) testCases.Find<CpuTest>().Parameters).MinCoresCount);
            Assert.Equal(4, ((MemoryParameters) testCases.Find<MemoryTest>().Parameters).MinMemorySize);
        }

        [Fact]
        public async Task Discovery_skips_the_types_of_a_source_that_cannot_load_and_keeps_the_other_sources()
        {
            // A plug-in whose only type derives from a type of an assembly that is nowhere to load.
            var missing = new PersistedAssemblyBuilder(new AssemblyName("Elvotix.Missing"), typeof(object).Assembly);
            // Elvotix.Missing exists only in memory and in a separate collectible load context,
            // where it supplies the Base type. It is never written to disk.
            missing.DefineDynamicModule("Elvotix.Missing").DefineType("Base", TypeAttributes.Public).CreateType();
            using var missingImage = new MemoryStream();
            missing.Save(missingImage);
            missingImage.Position = 0;
            var baseType = new AssemblyLoadContext("missing", isCollectible: true).LoadFromStream(missingImage).GetType("Base");
            var broken = new PersistedAssemblyBuilder(new AssemblyName("Elvotix.Broken"), typeof(object).Assembly);
            // Derived extends Base, so Elvotix.Broken references an assembly the default context
            // cannot find. Loading its types during discovery then fails.
            broken.DefineDynamicModule("Elvotix.Broken").DefineType("Derived", TypeAttributes.Public, baseType).CreateType();
            var brokenPath = Path.Combine(Directory.CreateTempSubdirectory("elvotix-").FullName, "Elvotix.Broken.dll");
            broken.Save(brokenPath);
            // The Resolving hook serves only Elvotix.Broken, from its temp path. Returning null
            // for every other name leaves Elvotix.Missing unresolved.
            Func<AssemblyLoadContext, AssemblyName, Assembly> resolve = (context, name) => name.Name == "Elvotix.Broken" ? context.LoadFromAssemblyPath(brokenPath) : null;
            AssemblyLoadContext.Default.Resolving += resolve;
            try
            {
                using var host = TestHost.Create(settings =>
                {
                    HardwareOnly(settings);
                    settings["TestSources"] = new JArray("Elvotix.Broken", typeof(CpuTest).Assembly.GetName().Name);
                });

                // Three cases means every Hardware case survived the broken source listed before
                // it.
                Assert.Equal(3, (await host.DiscoverAsync()).Length);
            }
            finally
            {
                // Removing the handler in finally keeps it from affecting other tests in the same
                // process.
                AssemblyLoadContext.Default.Resolving -= resolve;
            }
        }

        /// <summary>
        /// RunInParallel in the settings decides which ITestRunner the container resolves, and both
        /// runners must give the same results.
        /// </summary>
        [Theory]
        [InlineData(false, typeof(DefaultTestRunner))]
        [InlineData(true, typeof(ParallelTestRunner))]
        public async Task A_session_runs_every_case_to_an_outcome_taken_from_its_messages(bool runInParallel, Type runnerType)
        {
            using var host = TestHost.Create(settings => HardwareOnly(settings, runInParallel));
            var testCases = await host.DiscoverAsync();
            ((CpuParameters) testCases.Find<CpuTest>().Parameters).MinCoresCount = 100000;

            var result = await host.RunAsync(testCases);

            Assert.IsType(runnerType, host.Services.GetRequiredService<ITestRunner>());
            Assert.Equal(TestSessionState.Completed, result.TestSession.State);
            Assert.All(testCases, testCase => Assert.Equal(TestRunState.Completed, testCase.State));
            // In parallel too, results come back in suite order.
            Assert.Equal(new[] { 1, 2, 3 }, result.TestSuite.Select(testResult => testResult.TestCase.Order));
            Assert.Equal(TestOutcome.Failed, testCases.Find<CpuTest>().Result.Outcome);
            Assert.Equal(3, result.Summary.Total);
            Assert.Equal(1, result.Summary.Failed);
        }

        [Fact]
        public async Task A_cancelled_session_aborts_its_tests()
        {
            using var host = TestHost.Create(settings => HardwareOnly(settings));

            // The token is already cancelled before the run starts. Every case is still reported,
            // each as Aborted.
            var result = await host.RunAsync(await host.DiscoverAsync(), new CancellationToken(true));

            Assert.All(result.TestSuite, testResult => Assert.Equal(TestOutcome.Aborted, testResult.Outcome));
        }

        [Fact]
        public async Task A_test_that_throws_fails_with_its_message_and_keeps_earlier_messages()
        {
            using var host = TestHost.Create(settings =>
            {
                ((JArray) settings["TestSources"]).Add(typeof(ThrowingTest).Assembly.GetName().Name);
                // The suite is replaced by a single entry for ThrowingTest, whose assembly was
                // just added to the sources.
                settings["TestSuite"] = new JArray(new JObject { ["Id"] = typeof(ThrowingTest).FullName });
            });

            var result = await host.RunAsync(await host.DiscoverAsync());

            var testResult = result.TestSuite.Single();
            Assert.Equal(TestOutcome.Failed, testResult.Outcome);
            // The exception's message becomes the last message and does not replace the one added
            // before the throw.
            Assert.Equal(new[] { "Started", "Broken" }, testResult.Messages.Select(message => message.Text));
        }

        [Fact]
        public async Task Edited_parameters_reach_the_case_only_when_accepted_and_are_saved_and_rediscovered()
        {
            using var host = TestHost.Create(settings => HardwareOnly(settings));
            var testCases = await host.DiscoverAsync();
            var parameters = (CpuParameters) testCases.Find<CpuTest>().Parameters;
            var trackers = host.Services.GetRequiredService<ITestParametersChangeTrackerProvider>();

            // Track hands out a copy to edit. Changes stay on rejected.TestParameters, and
            // RejectChanges puts the tracked values back to the original 2.
            var rejected = trackers.Track(parameters);
            ((CpuParameters) rejected.TestParameters).MinCoresCount = 0;
            // A minimum of zero cores is invalid.
            Assert.False(rejected.TestParameters.Validate().IsValid);
            rejected.RejectChanges();
            Assert.Equal(2, ((CpuParameters) rejected.TestParameters).MinCoresCount);

            var accepted = trackers.Track(parameters);
            ((CpuParameters) accepted.TestParameters).MinCoresCount = 7;
            // Until AcceptChanges, the discovered object still holds its old value.
            Assert.Equal(2, parameters.MinCoresCount);
            accepted.AcceptChanges();
            Assert.Equal(7, parameters.MinCoresCount);

            // UpdateTestCases writes the cases' parameters back to the settings file. TestSuite[0]
            // is the CPU entry because HardwareOnly kept the suite order.
            host.Services.GetRequiredService<ITestSettingsUpdater>().UpdateTestCases(testCases);

            var saved = JObject.Parse(System.IO.File.ReadAllText(host.SettingsFile()))[TestSettings.Key]["TestSuite"][0];
            Assert.Equal(new JObject { ["MinCoresCount"] = 7 }.ToString(), saved["Parameters"].ToString());
            // A fresh discovery reads the saved file, so the accepted value survives a restart.
            Assert.Equal(7, ((CpuParameters) (await host.DiscoverAsync()).Find<CpuTest>().Parameters).MinCoresCount);
        }

        [Fact]
        public void The_exception_policy_handles_test_exceptions_and_rethrows_the_rest()
        {
            using var host = TestHost.Create(settings => HardwareOnly(settings));
            var policy = host.Services.GetRequiredService<IExceptionPolicy>();

            // true means the policy handled a TestException. false tells the caller to rethrow any
            // other exception.
            Assert.True(policy.HandleException(new TestException("handled")));
            Assert.False(policy.HandleException(new InvalidOperationException("rethrown")));
        }
    }

    /// <summary>
    /// A test that reports a message and then throws, discovered from this assembly.
    /// </summary>
    public sealed class ThrowingTest : TestBase
    {
        /// <summary>
        /// The informational message is added before the throw, so the failed result must keep it
        /// next to the error.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            AddInformationalMessage("Started");
            throw new InvalidOperationException("Broken");
        }
    }
}
