using System;

namespace Elvotix.Environment.TestTool.Application.Common.ExceptionHandling
{
    /// <summary>
    /// Resolves exceptions to handlers.
    /// </summary>
    public interface IExceptionPolicy
    {
        /// <summary>
        /// Handles exception.
        /// </summary>
        /// <param name="exception">Exception to handle.</param>
        /// <returns>True if exception was handled; otherwise false.</returns>
        bool HandleException(Exception exception);
    }
}
