/*
 * Describes host hardware: total physical memory as a Humanizer ByteSize, plus the processor name
 * and count.
 */
using Humanizer.Bytes;
using System;

namespace Elvotix.Environment.TestTool.Platform.Devices
{
    public interface IComputerInfo
    {
        ByteSize TotalPhysicalMemory { get; }
        String ProcessorName { get; }
        Int32 ProcessorsCount { get; }
    }
}
