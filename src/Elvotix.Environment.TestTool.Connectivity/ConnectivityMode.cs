/*
 * Defines two connectivity roles, a client and a server.
 */
using System;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public enum ConnectivityMode
    {
        Client,
        Server
    }
}
