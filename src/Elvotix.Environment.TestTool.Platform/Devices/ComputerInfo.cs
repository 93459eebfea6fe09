/*
 * Reads the machine's total memory, processor name and logical processor count by running wmic
 * queries through WmiHelpers, which needs the process launcher, the system environment for the
 * PATH change and the application's base path. Each value is computed lazily on its first read and
 * then cached for the life of the instance. The processor name and the count share one cached CPU
 * query, so reading both costs a single wmic run. When a key is missing from the wmic output, the
 * value falls back to zero bytes, an empty string or zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Humanizer.Bytes;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.Platform.Runtime;

namespace Elvotix.Environment.TestTool.Platform.Devices
{
    /// <summary>
    /// Provides information about the computer that the environment is running on.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ComputerInfo : IComputerInfo
    {
        private const string OsComponent = "OS";
        private const string CpuComponent = "CPU";
        private const string TotalVisibleMemorySizeKey = "TotalVisibleMemorySize";
        private const string ProcessorNameKey = "Name";
        private const string NumberOfLogicalProcessorsKey = "NumberOfLogicalProcessors";
        private readonly IApplicationInfo _appInfo;
        private readonly ISystemEnvironment _environment;
        private readonly IProcessLauncher _processLauncher;
        /// <summary>
        /// Each Lazy uses the default thread-safe mode, so concurrent first reads run the factory
        /// once. An exception thrown by a factory is cached and rethrown on later reads.
        /// </summary>
        private readonly Lazy<ByteSize> _totalPhysicalMemory;
        private readonly Lazy<Dictionary<string, string>> _cpuInfo;
        private readonly Lazy<string> _processorName;
        private readonly Lazy<int> _processorsCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputerInfo"/> class.
        /// </summary>
        /// <param name="appInfo">The application info.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="processLauncher">The process launcher.</param>
        public ComputerInfo(IApplicationInfo appInfo, ISystemEnvironment environment, IProcessLauncher processLauncher)
        {
            _appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            _environment = environment ?? throw new ArgumentNullException(nameof(environment));
            _processLauncher = processLauncher ?? throw new ArgumentNullException(nameof(processLauncher));
            // Creating the Lazy wrappers only records the factories. No wmic process is started
            // until a property is read.
            _totalPhysicalMemory = new Lazy<ByteSize>(GetTotalPhysicalMemory);
            _cpuInfo = new Lazy<Dictionary<string, string>>(GetCpuInfo);
            _processorName = new Lazy<string>(GetProcessorName);
            _processorsCount = new Lazy<int>(GetProcessorsCount);
        }

        /// <summary>
        /// Gets the total physical memory.
        /// </summary>
        /// <value>
        /// The total physical memory.
        /// </value>
        public ByteSize TotalPhysicalMemory => _totalPhysicalMemory.Value;

        /// <summary>
        /// Gets the processor brand string.
        /// </summary>
        /// <value>
        /// The processor brand string.
        /// </value>
        public string ProcessorName => _processorName.Value;

        /// <summary>
        /// Gets the processors count.
        /// </summary>
        /// <value>
        /// The processors count.
        /// </value>
        public int ProcessorsCount => _processorsCount.Value;

        /// <summary>
        /// Adds the launcher, environment and base path held by this instance, so callers only name
        /// the WMI class and the keys.
        /// </summary>
        private Dictionary<string, string> GetWmiValues(string component, params string[] keys)
        {
            return WmiHelpers.GetWmiValues(_processLauncher, _environment, _appInfo.BasePath, component, keys);
        }

        private ByteSize GetTotalPhysicalMemory()
        {
            var result = new ByteSize(0);
            // When the OS query has no TotalVisibleMemorySize entry, the result stays at zero
            // bytes.
            if (GetWmiValues(OsComponent, TotalVisibleMemorySizeKey).TryGetValue(TotalVisibleMemorySizeKey, out var value))
            {
                result = ByteSize.FromKilobytes(Convert.ToDouble(value));
            }
            return result;
        }

        private Dictionary<string, string> GetCpuInfo()
        {
            // Both keys are asked for in one query, so GetProcessorName and GetProcessorsCount
            // read the same dictionary.
            return GetWmiValues(CpuComponent, ProcessorNameKey, NumberOfLogicalProcessorsKey);
        }

        private string GetProcessorName()
        {
            // Reading _cpuInfo.Value here starts the shared CPU query if neither CPU property has
            // been read yet.
            if (_cpuInfo.Value.TryGetValue(ProcessorNameKey, out var value))
            {
                return value;
            }
            return string.Empty;
        }

        private int GetProcessorsCount()
        {
            var result = 0;
            if (_cpuInfo.Value.TryGetValue(NumberOfLogicalProcessorsKey, out var value))
            {
                // A value such as "8" becomes 8. A missing key leaves the result at 0.
                result = Convert.ToInt32(value);
            }
            return result;
        }
    }
}
