using System;

namespace Elvotix.Environment.TestTool.Domain.Exceptions
{
    /// <summary>
    /// A failure whose message is fit to show as the test's error.
    /// </summary>
    public class TestException : Exception
    {
        public TestException(string message) : base(message) { }

        public TestException(string message, Exception innerException) : base(message, innerException) { }
    }
}
