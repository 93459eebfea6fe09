/*
 * Runs a process asynchronously and returns a ProcessLaunchResult; the working directory defaults
 * to empty and the timeout to 5000.
 */
using System;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Platform.Runtime
{
    public interface IProcessLauncher
    {
        Task<ProcessLaunchResult> LaunchAsync(String processPath, String arguments, String workingDirectory = "", Int32 timeout = 5000);
    }
}
