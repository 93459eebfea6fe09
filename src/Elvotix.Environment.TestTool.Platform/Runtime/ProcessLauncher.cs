/*
 * Runs an external process on a thread-pool task with stdin, stdout and stderr redirected and no
 * window. It collects both output streams line by line until each one closes and the process
 * exits, all within the timeout. The result reports whether the run completed, the exit code, and
 * either the standard output on exit code 0 or the standard error otherwise. A failed start
 * reports exit code -1 with the exception message. A timeout kills the process and reports it as
 * not completed, with a null exit code and empty output.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Platform.Runtime
{
    /// <summary>
    /// Provides functionality for launching processes.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ProcessLauncher : IProcessLauncher
    {
        /// <inheritdoc />
        public Task<ProcessLaunchResult> LaunchAsync(string processPath, string arguments, string workingDirectory = "", int timeout = 5000)
        {
            // The work runs on a pool thread, so the caller's thread is not held while Start and
            // the waits run.
            return Task.Run(() => LaunchAsyncImpl(processPath, arguments, workingDirectory, timeout));
        }

        private static async Task<ProcessLaunchResult> LaunchAsyncImpl(string processPath, string arguments, string workingDirectory = "", int timeout = 5000)
        {
            var completed = false;
            int? exitCode = null;
            var output = "";

            using (var process = new Process())
            {
                process.StartInfo.FileName = processPath;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.WorkingDirectory = workingDirectory;
                process.StartInfo.UseShellExecute = false;
                // Stdin is redirected, and closed once the child starts, so a child that reads its
                // input to the end, as wmic does, gets end of input instead of waiting on the console.
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // collect output
                var outputBuilder = new StringBuilder();
                // A null Data value marks the end of the stream. This completes the task, which
                // the final wait includes so that no trailing lines are lost.
                var outputCloseEvent = new TaskCompletionSource<bool>();
                process.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data == null)
                    {
                        outputCloseEvent.SetResult(true);
                    }
                    else
                    {
                        outputBuilder.AppendLine(e.Data);
                    }
                };
                // Collect error info
                var errorBuilder = new StringBuilder();
                var errorCloseEvent = new TaskCompletionSource<bool>();
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data == null)
                    {
                        errorCloseEvent.SetResult(true);
                    }
                    else
                    {
                        errorBuilder.AppendLine(e.Data);
                    }
                };
                var isStarted = false;
                try
                {
                    isStarted = process.Start();
                }
                catch (Exception ex)
                {
                    // Start threw, so the exception is reported as a completed run.
                    completed = true;
                    exitCode = -1;
                    output = ex.Message;
                }
                if (isStarted)
                {
                    process.StandardInput.Close();

                    // Start async read.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // The run succeeds only if the process exits within the timeout and both
                    // streams close before the separate Delay of the same length ends.
                    // WaitForExit's own result must also be true. For a 5000 ms timeout, a process
                    // that exits after 3 s but keeps a stream open past 5 s counts as timed out.
                    var waitForExit = WaitForExitAsync(process, timeout);
                    var processTask = Task.WhenAll(waitForExit, outputCloseEvent.Task, errorCloseEvent.Task);
                    if (await Task.WhenAny(Task.Delay(timeout), processTask) == processTask && waitForExit.Result)
                    {
                        completed = true;
                        exitCode = process.ExitCode;
                        // The output returned depends on the exit code. A non-zero code returns
                        // the text from stderr, not from stdout.
                        output = process.ExitCode == 0 ? outputBuilder.ToString() : errorBuilder.ToString();
                    }
                    else
                    {
                        try
                        {
                            // Exceptions from Kill are swallowed, since the process may already
                            // have exited.
                            process.Kill();
                        }
                        catch { }
                    }
                }
            }

            return new ProcessLaunchResult(completed, exitCode, output);
        }

        private static Task<bool> WaitForExitAsync(Process process, int timeout)
        {
            return Task.Run(() => process.WaitForExit(timeout));
        }
    }
}
