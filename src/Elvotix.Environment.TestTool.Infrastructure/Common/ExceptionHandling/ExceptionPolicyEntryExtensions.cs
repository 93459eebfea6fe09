/*
 * Provides fluent helpers that add the built-in handlers to a policy entry. Log returns the entry
 * so that more handlers can follow. Rethrow and Handle return void, so they can only come last in
 * a chain.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public static class ExceptionPolicyEntryExtensions
    {
        public static void Rethrow(this ExceptionPolicyEntry policyEntry)
        {
            if (policyEntry == null)
                throw new ArgumentNullException(nameof(policyEntry));

            // Both Rethrow and Handle add a shared singleton handler instance instead of a new
            // one.
            policyEntry.Add(ReThrowExceptionHandler.Instance);
        }

        public static void Handle(this ExceptionPolicyEntry policyEntry)
        {
            if (policyEntry == null)
                throw new ArgumentNullException(nameof(policyEntry));

            policyEntry.Add(MarkHandledExceptionHandler.Instance);
        }

        public static ExceptionPolicyEntry Log(this ExceptionPolicyEntry policyEntry,
                                               Action<LogExceptionHandlerOptions> configure = null)
        {
            if (policyEntry == null)
                throw new ArgumentNullException(nameof(policyEntry));

            // Without configure, LogAction stays null, and LogExceptionHandler then falls back to
            // logging the exception as an error.
            var options = new LogExceptionHandlerOptions();
            configure?.Invoke(options);

            // The handler writes to the ILogger<IExceptionPolicy> that the options resolved from
            // the container.
            return policyEntry.Add(new LogExceptionHandler(policyEntry.Options.Logger, options));
        }
    }
}
