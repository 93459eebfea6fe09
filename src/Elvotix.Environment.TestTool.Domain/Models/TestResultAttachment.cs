namespace Elvotix.Environment.TestTool.Domain.Models
{
    /// <summary>
    /// A named piece of content that a test attaches to its result.
    /// </summary>
    public sealed class TestResultAttachment
    {
        public TestResultAttachment(string name, byte[] content)
        {
            Name = name;
            Content = content;
        }

        public string Name { get; }

        public byte[] Content { get; }
    }
}
