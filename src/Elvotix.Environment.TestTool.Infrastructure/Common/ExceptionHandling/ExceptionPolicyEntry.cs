/*
 * Holds the ordered chain of handlers for one exception type. HandleException asks each handler in
 * turn, and the first handler that returns ReThrow or Handled decides the result.
 */
using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public sealed class ExceptionPolicyEntry
    {
        /// <summary>
        /// Handlers run in the order they were added.
        /// </summary>
        private readonly List<IExceptionHandler> _exceptionHandlers;

        internal ExceptionPolicyEntry(ExceptionPolicyOptions options)
        {
            Options            = options ?? throw new ArgumentNullException(nameof(options));
            _exceptionHandlers = new List<IExceptionHandler>();
        }

        public ExceptionPolicyOptions Options { get; }

        public ExceptionPolicyEntry Clear()
        {
            // Clear, Add and Remove return the entry itself, so calls can be chained.
            _exceptionHandlers.Clear();
            return this;
        }

        public ExceptionPolicyEntry Add(IExceptionHandler handler)
        {
            _exceptionHandlers.Add(handler ?? throw new ArgumentNullException(nameof(handler)));
            return this;
        }

        public ExceptionPolicyEntry Remove(IExceptionHandler handler)
        {
            // List.Remove leaves the list unchanged if the handler is not in it.
            _exceptionHandlers.Remove(handler ?? throw new ArgumentNullException(nameof(handler)));
            return this;
        }

        public bool HandleException(Exception exception)
        {
            // The loop iterates over a snapshot of the list, so a handler that changes the list
            // does not break the loop.
            foreach (var handler in _exceptionHandlers.ToArray())
            {
                var handleResult = handler.Handle(exception);
                // Any result other than ReThrow or Handled, such as NextHandler, moves on to the
                // next handler. For example, with the chain Log then Handle, Log returns
                // NextHandler and Handle returns Handled, so the result is true.
                switch (handleResult)
                {
                    case ExceptionHandleResult.ReThrow:
                        return false;
                    case ExceptionHandleResult.Handled:
                        return true;
                }
            }

            // An empty chain, or one in which no handler decides, returns false, which is the same
            // as ReThrow.
            return false;
        }
    }
}
