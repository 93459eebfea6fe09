using System;

namespace Elvotix.Environment.TestTool.Application.Common.ExceptionHandling
{
    /// <summary>
    /// Handles exceptions.
    /// </summary>
    public interface IExceptionHandler
    {
        /// <summary>
        /// Handles exception.
        /// </summary>
        /// <param name="exception">Exception to handle.</param>
        /// <returns>Handle result.</returns>
        ExceptionHandleResult Handle(Exception exception);
    }
}
