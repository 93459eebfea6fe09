namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Humanizer;
    using Elvotix.Environment.TestTool.Common.Extensions;
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Attributes;
    using Elvotix.Environment.TestTool.Platform.Runtime;

    /// <summary>
    ///     Represents a test checking if the required versions of .NET Core are installed on the computer.
    /// </summary>
    [TestInfo(".NET Core version", Description = "Checks the versions of the .NET Core runtime installed on the computer")]
    public sealed class NetCoreVersionTest : ParameterizedTestBase<NetCoreVersionParameters>
    {
        private const string RuntimeName = "Microsoft.NETCore.App";
        private readonly IProcessLauncher _processLauncher;

        /// <summary>
        ///     Initializes a new instance of the <see cref="NetCoreVersionTest" /> class.
        /// </summary>
        /// <param name="processLauncher">An instance of the <see cref="IProcessLauncher" /> interface.</param>
        public NetCoreVersionTest(IProcessLauncher processLauncher)
        {
            _processLauncher = processLauncher ?? throw new ArgumentNullException(nameof(processLauncher));
        }

        /// <summary>
        ///     Perform the actual work of the test.
        /// </summary>
        protected override async Task ExecuteAsync(NetCoreVersionParameters parameters,
                                                   CancellationToken        cancellationToken = default)
        {
            // "dotnet --list-runtimes" prints one line per installed runtime, for example
            // "Microsoft.NETCore.App 8.0.1 [C:\Program Files\dotnet\shared\Microsoft.NETCore.App]".
            // When dotnet cannot be run, no runtime counts as installed.
            ProcessLaunchResult result = await _processLauncher.LaunchAsync("dotnet", "--list-runtimes");
            string[] installedVersions = result.ExitCode == 0
                                             ? result.Output.Lines(removeEmptyLines: true)
                                                     .Select(line => line.Split(' '))
                                                     .Where(parts => parts.Length > 1 && parts[0] == RuntimeName)
                                                     .Select(parts => parts[1])
                                                     .ToArray()
                                             : Array.Empty<string>();

            foreach (NetCoreVersion version in parameters.RequiredVersions)
            {
                // Humanize gives the Description, for example "8.0", and any patch release of it counts.
                string label = version.Humanize();
                string[] matching = installedVersions.Where(installed => installed.StartsWith(label + ".", StringComparison.Ordinal))
                                                     .ToArray();

                if (matching.Length == 0)
                {
                    AddErrorMessage("Not installed", $".NET Core {label}");
                }
                else
                {
                    AddSuccessMessage($"Installed: {String.Join(", ", matching)}", $".NET Core {label}");
                }
            }
        }
    }
}
