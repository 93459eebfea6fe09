/*
 * Registers the infrastructure services: the platform services, the activator, the time tracker
 * provider and the parameter change tracker provider.
 */
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Application;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Application.Parameters;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Elvotix.Environment.TestTool.Infrastructure.Common;
using Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling;
using Elvotix.Environment.TestTool.Infrastructure.Parameters;
using Elvotix.Environment.TestTool.Platform;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.Infrastructure
{
    [ExcludeFromCodeCoverage]
    public static class DependencyInjection
    {
        public static IServiceCollection AddInfrastructure(this IServiceCollection services)
        {
            services.AddPlatform();
            // Each of these is transient, so every resolution creates a new instance.
            services.AddTransient<IActivator, Activator>();
            services.AddTransient<ITimeTrackerProvider, TimeTrackerProvider>();
            // The change tracker provider depends on IActivator, which is registered just above.
            services.AddTransient<ITestParametersChangeTrackerProvider, TestParametersChangeTrackerProvider>();

            return services;
        }
    }
}
