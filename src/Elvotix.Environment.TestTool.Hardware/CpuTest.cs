/*
 * Reports the processor name and core count, then checks the core count against the configured
 * minimum and records one Error or Success message under the "CPUs" heading. Both messages come
 * from the injected computer information, and the run finishes synchronously.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Platform.Devices;

namespace Elvotix.Environment.TestTool.Hardware
{
    /// <summary>
    /// Tests the processor (CPU).
    /// </summary>
    [TestInfo("CPU")]
    public sealed class CpuTest : ParameterizedTestBase<CpuParameters>
    {
        private readonly IComputerInfo _computerInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="CpuTest"/> class.
        /// </summary>
        /// <param name="computerInfo">Provides the system's processor and memory information.</param>
        public CpuTest(IComputerInfo computerInfo)
        {
            // Null is rejected here so ExecuteAsync can read processor data without checks.
            _computerInfo = computerInfo ?? throw new ArgumentNullException(nameof(computerInfo));
        }

        /// <inheritdoc />
        protected override Task ExecuteAsync(CpuParameters parameters, CancellationToken cancellationToken = default)
        {
            var processorInfo = new StringBuilder()
                .AppendLine($"Processor: {_computerInfo.ProcessorName}")
                .Append($"Cores: {_computerInfo.ProcessorsCount}");

            AddInformationalMessage(processorInfo.ToString());

            var messageText = new StringBuilder()
                .AppendLine($"Minimum: {parameters.MinCoresCount}")
                .Append($"Available: {_computerInfo.ProcessorsCount}");

            // Having exactly the minimum passes: with MinCoresCount 4, four cores give Success and
            // two give Error.
            var messageType = _computerInfo.ProcessorsCount < parameters.MinCoresCount
                ? TestMessageType.Error
                : TestMessageType.Success;

            AddMessage(messageType, messageText.ToString(), "CPUs");
            
            // The work is synchronous, so an already completed task is returned and the token is
            // not checked.
            return Task.CompletedTask;
        }
    }
}
