/*
 * Adds a handler that ends an entry's chain by reporting every exception as handled.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public sealed class MarkHandledExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// Shared stateless instance that Handle on ExceptionPolicyEntryExtensions adds.
        /// </summary>
        public static readonly MarkHandledExceptionHandler Instance = new MarkHandledExceptionHandler();

        public ExceptionHandleResult Handle(Exception exception) => ExceptionHandleResult.Handled;
    }
}
