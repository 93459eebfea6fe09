/*
 * Adds a handler that ends an entry's chain by reporting every exception as one to rethrow.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public sealed class ReThrowExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// Shared stateless instance that Rethrow on ExceptionPolicyEntryExtensions adds.
        /// </summary>
        public static readonly ReThrowExceptionHandler Instance = new ReThrowExceptionHandler();

        public ExceptionHandleResult Handle(Exception exception) => ExceptionHandleResult.ReThrow;
    }
}
