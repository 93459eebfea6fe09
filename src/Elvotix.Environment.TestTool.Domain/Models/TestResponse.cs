using System.Collections.Generic;

namespace Elvotix.Environment.TestTool.Domain.Models
{
    /// <summary>
    /// What a test reports: its messages and attachments.
    /// </summary>
    public sealed class TestResponse
    {
        public IList<TestResultMessage> Messages { get; } = new List<TestResultMessage>();

        public IList<TestResultAttachment> Attachments { get; } = new List<TestResultAttachment>();
    }
}
