/*
 * Immutable value holding whether a launched process completed, its optional exit code and its
 * captured output text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Elvotix.Environment.TestTool.Platform.Runtime
{
    [ExcludeFromCodeCoverage]
    public readonly struct ProcessLaunchResult
    {
        public ProcessLaunchResult(Boolean completed, Int32? exitCode, String output)
        {
            Completed = completed;
            ExitCode = exitCode;
            // A null output argument is stored as String.Empty, so callers built through this
            // constructor get no null Output.
            Output = output ?? String.Empty;
        }

        public Boolean Completed { get; }
        public Int32? ExitCode { get; }
        public String Output { get; }
    }
}
