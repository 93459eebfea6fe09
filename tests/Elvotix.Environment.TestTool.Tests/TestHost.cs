/*
 * Create copies the shipped settings into a fresh temporary content root and can edit the
 * test-settings section first. It then builds the host from the program's own bootstrapper,
 * pointed at that root. The extension methods resolve services from that host: DiscoverAsync reads
 * the current test settings and asks the discoverer for cases, Find picks one case by test type,
 * and RunAsync wraps cases in a session named "Session". RunTestAsync chains these steps, so a
 * test can change one case's parameters between discovery and the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Discovery;
using Elvotix.Environment.TestTool.Application.Execution;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;

namespace Elvotix.Environment.TestTool.Tests
{
    /// <summary>
    /// Builds the program's host over a private copy of the shipped appsettings.json, and drives
    /// discovery and session runs through it.
    /// </summary>
    internal static class TestHost
    {
        public static IHost Create(Action<JObject> editTestSettings = null)
        {
            // Each host gets its own folder, so editing its settings file never touches the
            // shipped copy or another host's copy.
            var contentRoot = Directory.CreateTempSubdirectory("elvotix-").FullName;
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
            // The callback receives only the section under TestSettings.Key. The file is written
            // before the host is built, so the host reads the edited values.
            editTestSettings?.Invoke((JObject) settings[TestSettings.Key]);
            File.WriteAllText(Path.Combine(contentRoot, "appsettings.json"), settings.ToString());

            // --contentRoot makes the host load appsettings.json from the temporary folder instead
            // of the build output.
            return Bootstrapper.CreateDefaultHostBuilder(new[] { "--contentRoot", contentRoot }).Build();
        }

        public static string SettingsFile(this IHost host) =>
            Path.Combine(host.Services.GetRequiredService<IHostEnvironment>().ContentRootPath, "appsettings.json");

        public static async Task<TestCase[]> DiscoverAsync(this IHost host)
        {
            // CurrentValue is read on every call, so discovery uses the settings as they stand at
            // that moment.
            var settings = host.Services.GetRequiredService<IOptionsMonitor<TestSettings>>().CurrentValue;
            var result = await host.Services.GetRequiredService<ITestDiscoverer>().DiscoverAsync(new TestDiscoveryRequest(settings));
            return result.TestCases.ToArray();
        }

        public static TestCase Find<TTest>(this TestCase[] testCases) =>
            testCases.Single(testCase => testCase.TestInfo.TestType == typeof(TTest));

        public static Task<TestSessionResult> RunAsync(this IHost host, TestCase[] testCases, CancellationToken cancellationToken = default) =>
            host.Services.GetRequiredService<ITestSessionRunner>().RunAsync(new TestSession("Session", testCases), cancellationToken);

        /// <summary>
        /// Discovers the test of type <typeparamref name="TTest"/>, lets the caller set its
        /// parameters, and runs it alone in a session.
        /// </summary>
        public static async Task<TestCaseResult> RunTestAsync<TTest, TParameters>(this IHost host, Action<TParameters> configure = null)
        {
            var testCase = (await host.DiscoverAsync()).Find<TTest>();
            // The cast fails if TParameters is not the type of parameters the discoverer gave this
            // case. The changes apply to the same case object that is then run.
            configure?.Invoke((TParameters) testCase.Parameters);
            var result = await host.RunAsync(new[] { testCase });
            return result.TestSuite.Single();
        }
    }
}
