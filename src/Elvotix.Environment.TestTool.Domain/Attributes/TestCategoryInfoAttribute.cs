using System;

namespace Elvotix.Environment.TestTool.Domain.Attributes
{
    /// <summary>
    /// The category title and icon of the tests in a plug-in assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class TestCategoryInfoAttribute : Attribute
    {
        public TestCategoryInfoAttribute(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string Icon { get; set; }
    }
}
