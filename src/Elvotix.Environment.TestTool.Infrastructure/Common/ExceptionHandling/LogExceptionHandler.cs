/*
 * Adds a handler that logs an exception and then passes it on. The options can replace the default
 * log call with a custom action.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public sealed class LogExceptionHandlerOptions
    {
        public Action<ILogger, Exception> LogAction { get; set; }
    }

    public sealed class LogExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// The logger is used both for the log action and for the warning when that action fails.
        /// </summary>
        private readonly ILogger<IExceptionPolicy> _logger;

        public LogExceptionHandler(ILogger<IExceptionPolicy> logger)
            : this(logger, new LogExceptionHandlerOptions())
        {
        }

        public LogExceptionHandler(ILogger<IExceptionPolicy> logger, LogExceptionHandlerOptions options)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            Options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public LogExceptionHandlerOptions Options { get; }

        public ExceptionHandleResult Handle(Exception exception)
        {
            // A null LogAction falls back to DefaultLogAction, which logs the exception at error
            // level.
            var logAction = Options.LogAction ?? DefaultLogAction;

            // If a custom log action throws, that error is logged as a warning and not passed on,
            // so logging cannot stop the handler chain.
            try
            {
                logAction(_logger, exception);
            }
            catch (Exception logException)
            {
                _logger.LogWarning(logException, "An unhandled error occured in log action.");
            }

            // The handler never decides the outcome by itself; the next handler in the chain does.
            return ExceptionHandleResult.NextHandler;
        }

        private static void DefaultLogAction(ILogger logger, Exception exception)
        {
            logger.LogError(exception, "An exception occured.");
        }
    }
}
