using System;
using System.Diagnostics.CodeAnalysis;

namespace Elvotix.Environment.TestTool.Platform
{
    /// <summary>
    /// Provides access to the current time.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class DateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// Gets the current moment.
        /// </summary>
        /// <returns>
        /// A <see cref="DateTimeOffset"/> whose value is the current local date and time.
        /// </returns>
        public DateTimeOffset Now()
        {
            // Carries the machine's local offset, so two values from different time zones still
            // compare as the same instant.
            return DateTimeOffset.Now;
        }

        /// <summary>
        /// Gets the current moment, expressed as UTC.
        /// </summary>
        /// <returns>
        /// A <see cref="DateTimeOffset"/> whose value is the current UTC date and time.
        /// </returns>
        public DateTimeOffset UtcNow()
        {
            // Offset is always zero; prefer this for stored or compared timestamps so local clock
            // changes do not shift them.
            return DateTimeOffset.UtcNow;
        }
    }
}
