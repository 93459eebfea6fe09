using System.Linq;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Hardware;
using Xunit;

namespace Elvotix.Environment.TestTool.Tests
{
    public class HardwareTests
    {
        [Fact]
        public async Task Cpu_minimum_above_this_machines_cores_fails()
        {
            using var host = TestHost.Create();

            var passed = await host.RunTestAsync<CpuTest, CpuParameters>(parameters => parameters.MinCoresCount = 1);
            var failed = await host.RunTestAsync<CpuTest, CpuParameters>(parameters => parameters.MinCoresCount = 100000);

            Assert.Equal(TestOutcome.Passed, passed.Outcome);
            Assert.Equal(TestOutcome.Failed, failed.Outcome);
            Assert.Contains(passed.Messages, message => message.Text.Contains($"Cores: {System.Environment.ProcessorCount}"));
        }
    }
}
