/*
 * Reports the running application's base path, name and version, all as strings.
 */
using System;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    public interface IApplicationInfo
    {
        String BasePath { get; }
        String Name { get; }
        String Version { get; }
    }
}
