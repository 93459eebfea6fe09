/*
 * Wraps an ExceptionPolicyOptions created from the service provider. Callers configure Options,
 * then Build turns them into an ExceptionPolicy.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    internal sealed class ExceptionPolicyBuilder
    {
        public ExceptionPolicyBuilder(IServiceProvider services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            Options = new ExceptionPolicyOptions(services);
        }

        public ExceptionPolicyOptions Options { get; }

        public IExceptionPolicy Build()
        {
            // The policy shares the options' registry instead of copying it.
            return new ExceptionPolicy(Options);
        }
    }
}
