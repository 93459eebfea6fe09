/*
 * Shows the application-starting cursor while work is busy. It gives LevelDeferHelper one action
 * that sets the override cursor and one that clears it, and Busy returns whatever disposable Defer
 * hands back.
 */
using Elvotix.Environment.TestTool.Common.Primitives;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace Elvotix.Environment.TestTool.UI.Services
{
    [ExcludeFromCodeCoverage]
    public sealed class CursorBusyIndicatorService : IBusyIndicatorService
    {
        private readonly LevelDeferHelper _deferHelper;

        public CursorBusyIndicatorService()
        {
            _deferHelper = new LevelDeferHelper(() => { Mouse.OverrideCursor = Cursors.AppStarting; },
                                                () => { Mouse.OverrideCursor = null; });
        }

        public IDisposable Busy()
        {
            return _deferHelper.Defer();
        }
    }
}
