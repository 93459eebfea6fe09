namespace Elvotix.Environment.TestTool.Domain.Enums
{
    /// <summary>
    /// The kind of a test message; the runner takes the test outcome from it.
    /// </summary>
    public enum TestMessageType
    {
        Information,
        Success,
        Warning,
        Error,
        Abort
    }
}
