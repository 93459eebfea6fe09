/*
 * Holds the policy's configuration: the service provider, a logger, and the registry that maps
 * exception types to handler chains. For creates the registry entries, and ExceptionPolicy reads
 * the registry later.
 */
using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public sealed class ExceptionPolicyOptions
    {
        public ExceptionPolicyOptions(IServiceProvider services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            Services = services;
            // GetRequiredService throws if no logger for IExceptionPolicy can be resolved, so
            // logging must be registered.
            Logger   = services.GetRequiredService<ILogger<IExceptionPolicy>>();
            Registry = new Dictionary<Type, ExceptionPolicyEntry>();
        }

        public IServiceProvider Services { get; }

        public ILogger<IExceptionPolicy> Logger { get; }

        public Dictionary<Type, ExceptionPolicyEntry> Registry { get; }

        public ExceptionPolicyEntry For<TException>() where TException : Exception
        {
            var entry = new ExceptionPolicyEntry(this);
            // Registration uses the indexer, so calling For again for the same type replaces the
            // earlier entry and its whole handler chain.
            Registry[typeof(TException)] = entry;

            return entry;
        }
    }
}
