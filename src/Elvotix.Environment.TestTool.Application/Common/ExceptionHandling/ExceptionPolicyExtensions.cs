using System;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Application.Common.ExceptionHandling
{
    /// <summary>
    /// Extensions class for convenient exception policy usage.
    /// </summary>
    public static class ExceptionPolicyExtensions
    {
        /// <summary>
        /// Invokes action within the given policy.
        /// </summary>
        /// <param name="policy">Exception policy.</param>
        /// <param name="action">Action to perform.</param>
        public static void Invoke(this IExceptionPolicy policy, Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                // The original exception is rethrown with its stack trace only when the policy
                // reports it was not handled.
                if (!policy.HandleException(exception))
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Invokes action within the given policy.
        /// </summary>
        /// <typeparam name="TResult">Return type.</typeparam>
        /// <param name="policy">Exception policy.</param>
        /// <param name="action">Action to perform.</param>
        /// <returns>Action return value.</returns>
        public static TResult Invoke<TResult>(this IExceptionPolicy policy, Func<TResult> action)
        {
            // When a handled exception occurs the caller gets default(TResult), for example null
            // or 0, and cannot tell it apart from a real result.
            var result = default(TResult);
            
            try
            {
                result = action();
            }
            catch (Exception exception)
            {
                if (!policy.HandleException(exception))
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Invokes action within the given policy.
        /// </summary>
        /// <param name="policy">Exception policy.</param>
        /// <param name="action">Action to perform.</param>
        public static async Task InvokeAsync(this IExceptionPolicy policy, Func<Task> action)
        {
            try
            {
                // The task is awaited inside the try, so faults raised by the asynchronous work
                // also reach the policy.
                await action();
            }
            catch (Exception exception)
            {
                if (!policy.HandleException(exception))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Invokes action within the given policy.
        /// </summary>
        /// <typeparam name="TResult">Return type.</typeparam>
        /// <param name="policy">Exception policy.</param>
        /// <param name="action">Action to perform.</param>
        /// <returns>Action return value.</returns>
        public static async Task<TResult> InvokeAsync<TResult>(this IExceptionPolicy policy, Func<Task<TResult>> action)
        {
            // As with Invoke, a handled exception gives default(TResult); a successful call
            // returns directly from inside the try.
            var result = default(TResult);

            try
            {
                result = await action();
                return result;
            }
            catch (Exception exception)
            {
                if (!policy.HandleException(exception))
                {
                    throw;
                }
            }

            return result;
        }
    }
}
