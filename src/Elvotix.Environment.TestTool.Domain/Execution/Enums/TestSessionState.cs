/*
 * Session stages stored as a byte; numbering starts at 1, so zero matches no member.
 */
namespace Elvotix.Environment.TestTool.Domain.Execution.Enums
{
    public enum TestSessionState : byte
    {
        Created = 1,
        InProgress,
        Completed
    }
}
