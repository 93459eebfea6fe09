/*
 * Returns the current time as a DateTimeOffset, in local and UTC forms.
 */
using System;

namespace Elvotix.Environment.TestTool.Platform
{
    public interface IDateTimeProvider
    {
        DateTimeOffset Now();
        DateTimeOffset UtcNow();
    }
}
