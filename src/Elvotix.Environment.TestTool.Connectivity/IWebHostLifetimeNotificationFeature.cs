/*
 * Exposes a cancellation token for stop requests alongside a method for requesting a stop.
 */
using System;
using System.Threading;
using Microsoft.AspNetCore.Connections.Features;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public interface IWebHostLifetimeNotificationFeature
    {
        CancellationToken StopRequested { get; }

        void RequestStop();
    }
}
