using System;

namespace Elvotix.Environment.TestTool.Domain.Attributes
{
    /// <summary>
    /// The title, description and warning that the program shows for a test.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class TestInfoAttribute : Attribute
    {
        public TestInfoAttribute(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string Description { get; set; }

        public string Warning { get; set; }
    }
}
