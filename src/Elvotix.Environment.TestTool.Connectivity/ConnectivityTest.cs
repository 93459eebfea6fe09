/*
 * Base for connectivity tests that share one in-process web server setup. Every host built from
 * CreateDefaultWebHostBuilder answers any request with "Hello, World!" and then asks to stop
 * through a notification feature. Derived tests bind that host on HostIps: this machine's IPv4
 * addresses plus loopback, looked up on first use.
 */
using Elvotix.Environment.TestTool.Domain;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Elvotix.Environment.TestTool.Connectivity
{
    /// <summary>
    /// Represents abstraction of atomic connectivity test.
    /// </summary>
    public abstract class ConnectivityTest<TParameters> : ParameterizedTestBase<TParameters>
        where TParameters : ConnectivityParameters
    {
        /// <summary>
        /// Lazy, so the DNS lookup runs only when a server test first reads HostIps, and at most
        /// once per test instance.
        /// </summary>
        private readonly Lazy<List<IPAddress>> _hostIps;

        protected ConnectivityTest()
        {
            _hostIps = new Lazy<List<IPAddress>>(GetServerListenIps);
        }

        /// <summary>
        /// Gets host IPs to start listening.
        /// </summary>
        protected List<IPAddress> HostIps => _hostIps.Value;

        protected static IWebHostBuilder CreateDefaultWebHostBuilder() =>
            new WebHostBuilder().ConfigureServices(services =>
                {
                    // Registered as a singleton so that Startup and the code that owns the host
                    // resolve the same object from that host's services.
                    services.AddSingleton<IWebHostLifetimeNotificationFeature, WebHostLifetimeNotificationFeature>();
                })
                .UseStartup<Startup>();

        private static List<IPAddress> GetServerListenIps()
        {
            // Only IPv4 addresses of the resolved host name are kept, and IPv6 ones are dropped.
            var list = Dns.GetHostAddresses(Dns.GetHostName())
                .Where(ip =>
                {
                    return ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
                })
                .ToList();
            // Where the host name itself resolves to loopback (as on many Linux hosts), it is not
            // added twice, since binding the same endpoint twice fails.
            if (!list.Contains(IPAddress.Loopback)) list.Add(IPAddress.Loopback);
            return list;
        }

        private sealed class Startup
        {
            public void Configure(IApplicationBuilder app)
            {
                var notificationFeature = app.ApplicationServices.GetRequiredService<IWebHostLifetimeNotificationFeature>();
                app.Run(async context =>
                {
                    await context.Response.WriteAsync("Hello, World!");
                    // Stop is requested only after the body has been written, so the client
                    // receives it before the host shuts down.
                    notificationFeature.RequestStop();
                });
            }
        }
    }
}
