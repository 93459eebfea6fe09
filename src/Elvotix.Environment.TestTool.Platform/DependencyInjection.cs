using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Platform.Devices;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.Platform.IO;
using Elvotix.Environment.TestTool.Platform.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.Platform
{
    /// <summary>
    /// Contains functionality for setting up the platform dependencies.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DependencyInjection
    {
        /// <summary>
        /// Adds the platform to the service collection.
        /// </summary>
        /// <param name="services">The service collection.</param>
        /// <returns>The same service collection so that multiple calls can be chained.</returns>
        public static IServiceCollection AddPlatform(this IServiceCollection services)
        {
            // Each singleton is built once per container and shared; the process launcher is
            // transient, so every consumer gets its own instance. Components that cache values
            // lazily keep them for the container's lifetime.
            return services
            .AddSingleton<IDateTimeProvider, DateTimeProvider>()
            .AddSingleton<IAssemblyLoader, ContextAssemblyLoader>()
            .AddSingleton<IComputerInfo, ComputerInfo>()
            .AddSingleton<IOperatingSystemInfo, OperatingSystemInfo>()
            .AddSingleton<ISystemEnvironment, SystemEnvironment>()
            .AddSingleton<IDriveInfoProvider, DriveInfoProvider>()
            .AddSingleton<IFileOpener, FileOpener>()
            .AddSingleton<IApplicationInfo, ApplicationInfo>()
            .AddTransient<IProcessLauncher, ProcessLauncher>();
        }
    }
}
