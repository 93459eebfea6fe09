namespace Elvotix.Environment.TestTool.Domain.Execution.Enums
{
    /// <summary>
    /// Outcome values are counted separately in the session summary. Passed is the default value
    /// (0).
    /// </summary>
    public enum TestOutcome
    {
        /// <summary>
        /// Test execution finished succeeded
        /// </summary>
        Passed = 0,

        /// <summary>
        /// Test execution future is unpredictable because of some issues
        /// </summary>
        Warning,

        /// <summary>
        /// Test executed and failed result occured
        /// </summary>
        Failed,

        /// <summary>
        /// Execution of test aborted by the user or system
        /// </summary>
        Aborted
    }
}
