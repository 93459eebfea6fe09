using System;
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Application.Discovery;
using Elvotix.Environment.TestTool.Application.Execution;
using Elvotix.Environment.TestTool.Application.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Elvotix.Environment.TestTool.Application
{
    /// <summary>
    /// Extension methods to add services to dependency injection container.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DependencyInjection
    {
        /// <summary>
        /// Add application services to the dependency injection container.
        /// </summary>
        /// <param name="services">Contains specification of all application services.</param>
        /// <returns>Collection of services to continue initialization.</returns>
        public static IServiceCollection AddApplication(this IServiceCollection services)
        {
            services.AddTransient<ITestDiscoverer, TestDiscoverer>();
            // The runner kind is chosen once per resolution from the bound settings, so a changed
            // RunInParallel value takes effect only for runners resolved afterwards.
            services.AddTransient<ITestRunner>(provider =>
            {
                var settings = provider.GetRequiredService<IOptions<TestSettings>>();
                var activator = provider.GetRequiredService<IActivator>();

                // ReSharper disable once InvertIf
                if (settings.Value.RunInParallel)
                {
                    // Built through the activator rather than the container so its own constructor
                    // dependencies are resolved without registering the concrete runner types.
                    return activator.CreateInstance<ParallelTestRunner>();
                }
                else
                {
                    return activator.CreateInstance<DefaultTestRunner>();
                }
            });
            // Each session runner resolves its own ITestRunner through the factory above, because
            // both are transient.
            services.AddTransient<ITestSessionRunner, TestSessionRunner>();
            services.AddTransient<ITestFactory, TestFactory>();
            return services;
        }
    }
}
