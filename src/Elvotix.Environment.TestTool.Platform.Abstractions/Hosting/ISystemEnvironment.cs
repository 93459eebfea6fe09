/*
 * Exposes the machine's short and full names, its domain and DomainRole, and reads and writes
 * named variables.
 */
using System;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    public interface ISystemEnvironment
    {
        String ComputerName { get; }
        String FullComputerName { get; }
        String Domain { get; }
        DomainRole DomainRole { get; }

        String GetVariable(String variable);
        void SetVariable(String variable, String value);
    }
}
