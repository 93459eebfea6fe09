using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Application.Extensions
{
    /// <summary>
    /// Use this extensions to await enumerables of <see cref="Task"/> concurrently.
    /// See <see href="https://blogs.msdn.microsoft.com/pfxteam/2012/03/05/implementing-a-simple-foreachasync-part-2/"/>.
    /// </summary>
    public static class AsyncParallelEnumerableExtensions
    {
        /// <summary>
        /// Run the task for each item in collection.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <returns>The awaited tasks.</returns>
        public static Task ParallelForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> taskSelector)
        {
            // Defaults the limit to the logical processor count of the machine, which is always at
            // least one, so the range check below passes.
            return ParallelForEachAsync(source, taskSelector, System.Environment.ProcessorCount);
        }

        /// <summary>
        /// Run the task for each item in collection with concurrency.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <param name="maxDegreeOfParallelism">Maximum number of concurrent tasks.</param>
        /// <returns>The awaited tasks.</returns>
        public static async Task ParallelForEachAsync<T>(
            this IEnumerable<T> source,
            Func<T, Task> taskSelector,
            int maxDegreeOfParallelism)
        {
            // Arguments are checked only when the returned task is awaited, since this is an async
            // method; the exception surfaces through the task.
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (taskSelector is null)
            {
                throw new ArgumentNullException(nameof(taskSelector));
            }

            if (maxDegreeOfParallelism <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(maxDegreeOfParallelism),
                    maxDegreeOfParallelism,
                    "Value must be greater than 0.");
            }

            // The semaphore caps how many selector tasks run at once; it is disposed only after
            // WhenAll finishes, so no waiter outlives it.
            using var throttler = new SemaphoreSlim(maxDegreeOfParallelism);
            // ToArray starts every wrapper immediately and enumerates the source once; each
            // wrapper then waits for a free slot before calling the selector. With a limit of 4
            // and 10 items, 4 run and 6 wait.
            var tasks = source
                .Select(async item =>
                {
                    await throttler.WaitAsync();
                    try
                    {
                        await taskSelector(item);
                    }
                    finally
                    {
                        // Releasing in finally frees the slot even when the selector throws, so
                        // one failing item cannot starve the remaining ones.
                        throttler.Release();
                    }
                })
                .ToArray();
            // WhenAll waits for every item, including those after a failure; the awaited exception
            // is the first fault, with the others kept on the task.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Run the task for each item in collection.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <typeparam name="TResult">Type of result.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <returns>The collection of results.</returns>
        public static Task<TResult[]> ParallelForEachAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> taskSelector)
        {
            return ParallelForEachAsync(source, taskSelector, System.Environment.ProcessorCount);
        }

        /// <summary>
        /// Run the task for each item in collection with concurrency.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <typeparam name="TResult">Type of result.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <param name="maxDegreeOfParallelism">Maximum number of concurrent tasks.</param>
        /// <returns>The collection of results.</returns>
        public static async Task<TResult[]> ParallelForEachAsync<T, TResult>(
            this IEnumerable<T> source,
            Func<T, Task<TResult>> taskSelector,
            int maxDegreeOfParallelism)
        {
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (taskSelector is null)
            {
                throw new ArgumentNullException(nameof(taskSelector));
            }

            if (maxDegreeOfParallelism <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(maxDegreeOfParallelism),
                    maxDegreeOfParallelism,
                    "Value must be greater than 0.");
            }

            // Same throttling as the non-generic overload; only the result handling differs.
            using var throttler = new SemaphoreSlim(maxDegreeOfParallelism);
            var tasks = source
                .Select(async item =>
                {
                    await throttler.WaitAsync();
                    try
                    {
                        return await taskSelector(item);
                    }
                    finally
                    {
                        throttler.Release();
                    }
                })
                .ToArray();
            // Results come back in source order, not in completion order, because WhenAll keeps
            // the order of the task array.
            return await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Run the task for each item in collection.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <param name="cancellationToken">A token for cancellation.</param>
        /// <returns>The awaited tasks.</returns>
        public static Task ParallelForEachAsync<T>(this IEnumerable<T> source, Func<T, CancellationToken, Task> taskSelector, CancellationToken cancellationToken)
        {
            return ParallelForEachAsync(source, taskSelector, System.Environment.ProcessorCount, cancellationToken);
        }

        /// <summary>
        /// Run the task for each item in collection with concurrency.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <param name="maxDegreeOfParallelism">Maximum number of concurrent tasks.</param>
        /// <param name="cancellationToken">A token for cancellation.</param>
        /// <returns>The awaited tasks.</returns>
        public static async Task ParallelForEachAsync<T>(
            this IEnumerable<T> source,
            Func<T, CancellationToken, Task> taskSelector,
            int maxDegreeOfParallelism,
            CancellationToken cancellationToken)
        {
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (taskSelector is null)
            {
                throw new ArgumentNullException(nameof(taskSelector));
            }

            if (maxDegreeOfParallelism <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(maxDegreeOfParallelism),
                    maxDegreeOfParallelism,
                    "Value must be greater than 0.");
            }

            // The token is handed to the selector only; waiting for a slot is not cancellable, so
            // queued items still start after cancellation and must check the token themselves.
            using var throttler = new SemaphoreSlim(maxDegreeOfParallelism);
            var tasks = source
                .Select(async item =>
                {
                    await throttler.WaitAsync();
                    try
                    {
                        await taskSelector(item, cancellationToken);
                    }
                    finally
                    {
                        throttler.Release();
                    }
                })
                .ToArray();
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Run the task for each item in collection.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <typeparam name="TResult">Type of result.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <param name="cancellationToken">A token for cancellation.</param>
        /// <returns>The collection of results.</returns>
        public static Task<TResult[]> ParallelForEachAsync<T, TResult>(this IEnumerable<T> source, Func<T, CancellationToken, Task<TResult>> taskSelector, CancellationToken cancellationToken)
        {
            return ParallelForEachAsync(source, taskSelector, System.Environment.ProcessorCount, cancellationToken);
        }

        /// <summary>
        /// Run the task for each item in collection with concurrency.
        /// </summary>
        /// <typeparam name="T">Type of collection item.</typeparam>
        /// <typeparam name="TResult">Type of result.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> which tasks to await.</param>
        /// <param name="taskSelector">The task to await for each item.</param>
        /// <param name="maxDegreeOfParallelism">Maximum number of concurrent tasks.</param>
        /// <param name="cancellationToken">A token for cancellation.</param>
        /// <returns>The collection of results.</returns>
        public static async Task<TResult[]> ParallelForEachAsync<T, TResult>(
            this IEnumerable<T> source,
            Func<T, CancellationToken, Task<TResult>> taskSelector,
            int maxDegreeOfParallelism,
            CancellationToken cancellationToken)
        {
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (taskSelector is null)
            {
                throw new ArgumentNullException(nameof(taskSelector));
            }

            if (maxDegreeOfParallelism <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(maxDegreeOfParallelism),
                    maxDegreeOfParallelism,
                    "Value must be greater than 0.");
            }

            using var throttler = new SemaphoreSlim(maxDegreeOfParallelism);
            var tasks = source
                .Select(async item =>
                {
                    await throttler.WaitAsync();
                    try
                    {
                        // An empty source gives an empty result array without invoking the
                        // selector.
                        return await taskSelector(item, cancellationToken);
                    }
                    finally
                    {
                        throttler.Release();
                    }
                })
                .ToArray();

            return await Task.WhenAll(tasks);
        }
    }
}
