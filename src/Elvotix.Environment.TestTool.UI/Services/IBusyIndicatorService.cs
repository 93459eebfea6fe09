/*
 * A service contract with one member, Busy, which returns an IDisposable.
 */
using System;

namespace Elvotix.Environment.TestTool.UI.Services
{
    public interface IBusyIndicatorService
    {
        IDisposable Busy();
    }
}
