/*
 * Runs "wmic <component> get <keys> /Value" and turns its key=value output lines into a
 * dictionary. While the command runs, the application's base path is appended to PATH.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvotix.Environment.TestTool.Common.Extensions;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.Platform.Runtime;

namespace Elvotix.Environment.TestTool.Platform
{
    internal static class WmiHelpers
    {
        public static Dictionary<string, string> GetWmiValues(IProcessLauncher processLauncher, ISystemEnvironment environment,
            string applicationBasePath, string component, params string[] keys)
        {
            var originalPath = environment.GetVariable("PATH");
            string output;
            try
            {
                // PATH is put back in the finally block even if the launch throws.
                environment.SetVariable("PATH", originalPath + ";" + applicationBasePath);
                // Result blocks the calling thread until the launch task finishes.
                output = processLauncher.LaunchAsync("wmic", $"{component} get {string.Join(",", keys)} /Value").Result.Output;
            }
            finally
            {
                environment.SetVariable("PATH", originalPath);
            }
            var lines = output.Lines(true).ToArray();
            var result = new Dictionary<string, string>(lines.Length);
            foreach (var line in lines)
            {
                // A line such as "Name=X" gives the key "Name" and the value "X". Lines without
                // exactly one "=" are skipped, and for a repeated key the last value wins.
                var pair = line.Split("=");
                if (pair.Length == 2)
                {
                    result[pair[0]] = pair[1];
                }
            }

            return result;
        }
    }
}
