/*
 * Compares the total physical memory reported by the injected computer information with a
 * configured minimum in gigabytes. It records one Error or Success message that shows both values
 * in gigabytes and megabytes.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using Humanizer.Bytes;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Platform.Devices;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// Tests the physical memory (RAM).
    /// </summary>
    [TestInfo("Memory", Description = "Checks the total amount of physical memory (RAM) available to the operating system")]
    public sealed class MemoryTest : ParameterizedTestBase<MemoryParameters>
    {
        private readonly IComputerInfo _computerInfo;

        /// <summary>
        /// Initializes a new instance of <see cref="MemoryTest"/> class.
        /// </summary>
        /// <param name="computerInfo">Provides the system's processor and memory information.</param>
        /// <exception cref="ArgumentNullException">computerInfo</exception>
        public MemoryTest(IComputerInfo computerInfo)
        {
            // Null is rejected at construction so ExecuteAsync can read memory data without
            // checks.
            _computerInfo = computerInfo ?? throw new ArgumentNullException(nameof(computerInfo));
        }

        /// <inheritdoc />
        protected override Task ExecuteAsync(MemoryParameters parameters, CancellationToken cancellationToken = default)
        {
            // MemoryParameters sets no default, so MinMemorySize starts at 0 and the check below
            // then passes for any reported size that isn't negative.
            var minSize = ByteSize.FromGigabytes(parameters.MinMemorySize);
            var availableSize = _computerInfo.TotalPhysicalMemory;

            // Each size appears in two units, for example 8 GB (8192 MB), because Humanizer
            // converts between units by factors of 1024.
            var messageText = new StringBuilder()
                .AppendLine($"Minimum: {minSize.Humanize("GB")} ({minSize.Humanize("MB")})")
                .Append($"Available: {availableSize.Humanize("GB")} ({availableSize.Humanize("MB")})");

            // Equal sizes pass; only memory strictly below the minimum gives Error.
            var messageType = availableSize < minSize
                ? TestMessageType.Error
                : TestMessageType.Success;

            AddMessage(messageType, messageText.ToString(), "Physical memory (RAM)");

            return Task.CompletedTask;
        }
    }
}
