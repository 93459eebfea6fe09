using Elvotix.Environment.TestTool.Domain.Enums;

namespace Elvotix.Environment.TestTool.Domain.Models
{
    public sealed class TestResultMessage
    {
        /// <summary>
        /// Title is optional and stays null when not given.
        /// </summary>
        public TestResultMessage(TestMessageType type, string text, string title = null)
        {
            Type = type;
            Text = text;
            Title = title;
        }

        public TestMessageType Type { get; }

        public string Text { get; }

        public string Title { get; }
    }
}
