/*
 * Reports whether the operating system is 64-bit, and its Architecture from
 * System.Runtime.InteropServices.
 */
using System;
using System.Runtime.InteropServices;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    public interface IOperatingSystemInfo
    {
        Boolean Is64BitOperatingSystem { get; }
        Architecture Architecture { get; }
    }
}
