using System;
using System.Linq;

namespace Elvotix.Environment.TestTool.Common.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Finds the first exception of type <typeparamref name="T"/> in the exception itself or its
        /// inner exceptions (aggregate ones included); null when there is none.
        /// </summary>
        public static T FindInternalException<T>(this Exception exception) where T : Exception
        {
            switch (exception)
            {
                case null:
                    return null;
                case T found:
                    return found;
                case AggregateException aggregate:
                    return aggregate.InnerExceptions.Select(inner => inner.FindInternalException<T>()).FirstOrDefault(found => found != null);
                default:
                    return exception.InnerException.FindInternalException<T>();
            }
        }
    }
}
