/*
 * Adds an Update operation to IOptions, so that settings can be changed and persisted.
 */
using System;
using Microsoft.Extensions.Options;

namespace Elvotix.Environment.TestTool.Infrastructure.Settings
{
    public interface IWritableOptions<out TOptions> : IOptions<TOptions>
        where TOptions : class, new()
    {
        /// <summary>
        /// The caller mutates the current options inside applyChanges.
        /// </summary>
        void Update(Action<TOptions> applyChanges);
    }
}
