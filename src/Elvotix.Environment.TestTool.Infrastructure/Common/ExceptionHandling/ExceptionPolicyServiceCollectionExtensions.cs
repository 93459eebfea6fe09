/*
 * Registers IExceptionPolicy as a singleton. The policy is built lazily, when it is first
 * resolved, from the resolving provider.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public static class ExceptionPolicyServiceCollectionExtensions
    {
        public static IServiceCollection AddExceptionPolicy(this IServiceCollection services,
                                                            Action<ExceptionPolicyOptions> configure)
        {
            return services.AddSingleton<IExceptionPolicy>(provider =>
            {
                var builder = new ExceptionPolicyBuilder(provider);
                // configure runs only once, inside the singleton factory, when IExceptionPolicy is
                // first resolved, not when AddExceptionPolicy is called.
                configure(builder.Options);

                return builder.Build();
            });
        }
    }
}
