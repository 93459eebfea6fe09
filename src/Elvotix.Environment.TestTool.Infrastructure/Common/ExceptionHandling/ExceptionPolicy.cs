/*
 * Decides whether an exception counts as handled. It looks up the first registry entry whose
 * exception type the exception is an instance of, then runs that entry's handler chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;

namespace Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling
{
    public class ExceptionPolicy : IExceptionPolicy
    {
        public ExceptionPolicy(ExceptionPolicyOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            
            // The registry is the same dictionary object that the options hold, so entries added
            // to the options later are also seen here.
            Registry = options.Registry;
        }
        
        public IDictionary<Type, ExceptionPolicyEntry> Registry { get; }

        public bool HandleException(Exception exception)
        {
            var entry = FindMatchingPolicyEntry(exception);
            // An exception with no matching entry is reported as not handled (false).
            return entry != null && entry.HandleException(exception);
        }
        
        protected virtual ExceptionPolicyEntry FindMatchingPolicyEntry(Exception exception)
        {
            // IsInstanceOfType also matches base types, so an entry for Exception matches every
            // exception.
            return Registry.Where(p => p.Key.IsInstanceOfType(exception))
                           .Select(p => p.Value)
                           .FirstOrDefault();
        }
    }
}
