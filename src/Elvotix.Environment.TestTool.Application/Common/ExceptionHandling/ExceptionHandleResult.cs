using System;

namespace Elvotix.Environment.TestTool.Application.Common.ExceptionHandling
{
    /// <summary>
    /// Describes handle exception result.
    /// </summary>
    public enum ExceptionHandleResult
    {
        /// <summary>
        /// <see cref="Exception"/> was not handled and should be re-thrown.
        /// </summary>
        ReThrow,

        /// <summary>
        /// <see cref="Exception"/> was handled.
        /// </summary>
        Handled,

        /// <summary>
        /// <see cref="Exception"/> was not handled and should be passed to the next handler.
        /// </summary>
        NextHandler
    }
}
