/*
 * Run stages of a test case; TestCase starts each at None.
 */
namespace Elvotix.Environment.TestTool.Domain.Execution.Enums
{
    public enum TestRunState
    {
        None = 0,
        Pending,
        InProgress,
        Completed
    }
}
