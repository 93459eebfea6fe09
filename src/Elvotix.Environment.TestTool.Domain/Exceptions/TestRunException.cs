using System;
using Elvotix.Environment.TestTool.Domain.Models;

namespace Elvotix.Environment.TestTool.Domain.Exceptions
{
    /// <summary>
    /// A failure inside a running test; it carries the messages the test gathered before it failed.
    /// </summary>
    public class TestRunException : TestException
    {
        public TestRunException(string message, Exception innerException, TestResponse testResponse)
            : base(message, innerException)
        {
            TestResponse = testResponse;
        }

        public TestResponse TestResponse { get; }
    }
}
