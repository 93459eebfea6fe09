/*
 * Lets code ask a running host to stop. StopRequested is fixed at construction to the token of a
 * private source, and RequestStop cancels that source. If the source has been disposed, the
 * ObjectDisposedException is swallowed and the call does nothing.
 */
using System;
using System.Threading;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public sealed class WebHostLifetimeNotificationFeature : IWebHostLifetimeNotificationFeature
    {
        private readonly CancellationTokenSource _cts;

        public WebHostLifetimeNotificationFeature()
        {
            _cts = new CancellationTokenSource();
            StopRequested = _cts.Token;
        }

        public CancellationToken StopRequested { get; }

        public void RequestStop()
        {
            try
            {
                _cts.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
