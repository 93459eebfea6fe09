using System;
using System.Linq;
using Elvotix.Environment.TestTool.Application.Reporting;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.Reporting
{
    /// <summary>
    ///   Extension methods for <see cref="IServiceCollection"/> to register available <see cref="ITestSessionExporter"/>
    ///   implementations.
    /// </summary>
    public static class DependencyInjection
    {
        /// <summary>
        ///   Adds all <see cref="ITestSessionExporter"/> implementations from the current assembly to the
        ///   <see cref="IServiceCollection"/> using a transient <see cref="ServiceLifetime"/>.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add the services to.</param>
        /// <returns>The <see cref="IServiceCollection"/> with the added services.</returns>
        public static IServiceCollection AddTestSessionExporters(this IServiceCollection services)
        {
            // Scans only the assembly this method is compiled into, so exporters defined in other
            // assemblies need the overload that takes an assembly.
            return AddTestSessionExporters(services, System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        ///   Adds all <see cref="ITestSessionExporter"/> implementations from the given assembly to the
        ///   <see cref="IServiceCollection"/> using a transient <see cref="ServiceLifetime"/>.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add the services to.</param>
        /// <param name="assembly">The assembly to search for <see cref="ITestSessionExporter"/> implementations.</param>
        /// <returns>The <see cref="IServiceCollection"/> with the added services.</returns>
        public static IServiceCollection AddTestSessionExporters(
            this IServiceCollection services,
            System.Reflection.Assembly assembly)
        {
            // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
            // loaded, and then no exporter is registered. An assembly with no matching types
            // leaves the collection unchanged.
            foreach (var exporterType in assembly.GetTypes().Where(IsConcreteExporter))
            {
                // Each type is added as another registration of the same interface, so resolving
                // IEnumerable of ITestSessionExporter yields all of them, while resolving a single
                // exporter gets the last one added. Calling this twice registers every exporter
                // twice.
                services.AddTransient(typeof(ITestSessionExporter), exporterType);
            }
            return services;
        }
        private static bool IsConcreteExporter(Type type)
        {
            // Abstract classes and interfaces are excluded because the container cannot construct
            // them.
            return type.IsClass && type.IsAbstract is false && typeof(ITestSessionExporter).IsAssignableFrom(type);
        }
    }
}
