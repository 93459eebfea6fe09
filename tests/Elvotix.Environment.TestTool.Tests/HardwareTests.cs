/*
 * Runs the hardware checks through a host from TestHost and compares their outcomes with the
 * machine that runs the tests. Each test builds its own host, so any state it holds stays within
 * that test. The CPU and memory checks each run twice: once with a minimum the machine meets and
 * once with a minimum it cannot meet, so both outcomes are seen in one test.
 */
using System.Linq;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Hardware;
using Elvotix.Environment.TestTool.Platform.Runtime;
using Microsoft.Extensions.DependencyInjection;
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
            // A minimum of 100000 cores is set far above ProcessorCount on any test machine, so
            // this run is expected to fail.
            var failed = await host.RunTestAsync<CpuTest, CpuParameters>(parameters => parameters.MinCoresCount = 100000);

            Assert.Equal(TestOutcome.Passed, passed.Outcome);
            Assert.Equal(TestOutcome.Failed, failed.Outcome);
            // The passing run must report the same core count the runtime gives through
            // System.Environment.ProcessorCount.
            Assert.Contains(passed.Messages, message => message.Text.Contains($"Cores: {System.Environment.ProcessorCount}"));
        }

        [Fact]
        public async Task The_launcher_that_asks_wmic_ends_the_input_of_a_child_that_reads_it_to_the_end()
        {
            using var host = TestHost.Create();

            // cat with no arguments reads its input until the end of the stream. It can finish
            // within the timeout of 3000 with exit code 0 only if the launcher closes the child's
            // input.
            var result = await host.Services.GetRequiredService<IProcessLauncher>().LaunchAsync("cat", "", timeout: 3000);

            Assert.True(result.Completed);
            Assert.Equal(0, result.ExitCode);
        }

        [Fact]
        public async Task Memory_minimum_above_this_machines_memory_fails()
        {
            using var host = TestHost.Create();

            var passed = await host.RunTestAsync<MemoryTest, MemoryParameters>(parameters => parameters.MinMemorySize = 0.5);
            // The minimums 0.5 and 1000000 are meant to fall below and above this machine's
            // memory, whatever unit MinMemorySize uses.
            var failed = await host.RunTestAsync<MemoryTest, MemoryParameters>(parameters => parameters.MinMemorySize = 1000000);

            Assert.Equal(TestOutcome.Passed, passed.Outcome);
            Assert.Equal(TestOutcome.Failed, failed.Outcome);
        }

        [Fact]
        public async Task Disk_drives_lists_this_machines_root_drive()
        {
            using var host = TestHost.Create();

            var result = await host.RunTestAsync<DiskDrivesTest, DriveInfoParameters>();

            // Off Windows no drive is the system drive, so the test warns.
            Assert.Equal(TestOutcome.Warning, result.Outcome);
            // The drive list has one line per drive, and the Linux root mount "/" begins a line
            // and is followed by a tab.
            Assert.Contains(result.Messages, message => message.Title == "Found disk drives" && message.Text.Contains(System.Environment.NewLine + "/\t"));
            Assert.Contains(result.Messages, message => message.Text == "System drive is missing or unavailable");
        }
    }
}
