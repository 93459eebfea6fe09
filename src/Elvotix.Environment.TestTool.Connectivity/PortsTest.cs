/*
 * Reports whether each requested port is free on this machine. It takes one snapshot of the local
 * ports used by TCP connections, TCP listeners and UDP listeners. Each port from
 * PortsParameters.GetPorts then gets "Not Available" or "Available". The protocol is not
 * distinguished, so a port held only by UDP is also reported unavailable for TCP. The work is
 * synchronous, and a completed task is returned.
 */
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Connectivity
{
    [TestInfo("Ports", Description = "Checks if specified TCP/UDP ports are already used and not available")]
    public sealed class PortsTest : ParameterizedTestBase<PortsParameters>
    {
        private readonly IPGlobalProperties _ipProperties;

        /// <summary>
        /// Uses the properties of the machine this runs on.
        /// </summary>
        public PortsTest()
            : this(IPGlobalProperties.GetIPGlobalProperties())
        {
        }

        /// <summary>
        /// Accepts any IPGlobalProperties instance, so the source of port data can be supplied from
        /// outside.
        /// </summary>
        public PortsTest(IPGlobalProperties ipProperties)
        {
            _ipProperties = ipProperties ?? throw new ArgumentNullException(nameof(ipProperties));
        }

        protected override Task ExecuteAsync(PortsParameters parameters, CancellationToken cancellationToken = default)
        {
            // The snapshot is taken once, so ports opened or closed during the loop are not
            // reflected.
            int[] usedPorts = GetUsedPorts(_ipProperties);
            foreach (int port in parameters.GetPorts())
            {
                if (usedPorts.Contains(port))
                {
                    AddWarningMessage("Not Available", port.ToString());
                }
                else
                {
                    AddSuccessMessage("Available", port.ToString());
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only local endpoints are collected, so remote ports of TCP connections never count. For
        /// example, a TCP listener on 80 and a UDP listener on 53 give [53, 80].
        /// </summary>
        private static int[] GetUsedPorts(IPGlobalProperties ipProperties)
        {
            TcpConnectionInformation[] activeTcpConnections = ipProperties.GetActiveTcpConnections();
            IPEndPoint[] activeTcpListeners = ipProperties.GetActiveTcpListeners();
            IPEndPoint[] activeUdpListeners = ipProperties.GetActiveUdpListeners();

            return activeTcpConnections.Select(connection => connection.LocalEndPoint.Port)
                                       .Union(activeTcpListeners.Select(endPoint => endPoint.Port))
                                       .Union(activeUdpListeners.Select(endPoint => endPoint.Port))
                                       .Distinct()
                                       .OrderBy(port => port)
                                       .ToArray();
        }
    }
}
