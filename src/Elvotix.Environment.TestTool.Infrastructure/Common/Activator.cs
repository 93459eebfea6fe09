/*
 * Creates objects through the dependency injection container. Any constructor arguments that are
 * not passed explicitly are resolved from the service provider the instance was built with.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Application.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.Infrastructure.Common
{
    [ExcludeFromCodeCoverage]
    public class Activator : IActivator
    {
        private readonly IServiceProvider _services;
        
        public Activator(IServiceProvider services)
        {
            _services = services ?? throw new ArgumentNullException(nameof(services));
        }
        
        public object CreateInstance(Type instanceType, params object[] parameters)
        {
            // ActivatorUtilities fills constructor parameters from the given parameters by type
            // and resolves the rest from _services. It throws if a parameter can be satisfied by
            // neither.
            return ActivatorUtilities.CreateInstance(_services, instanceType, parameters);
        }

        public T CreateInstance<T>(params object[] parameters)
        {
            return ActivatorUtilities.CreateInstance<T>(_services, parameters);
        }
    }
}
