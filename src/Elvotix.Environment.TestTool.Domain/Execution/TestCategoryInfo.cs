/*
 * Describes the category a test belongs to, one per assembly. Title and icon come from the
 * assembly's TestCategoryInfoAttribute, while equality and hashing rely only on the Assembly. Two
 * instances built for the same assembly therefore act as the same key when grouping or in
 * dictionaries.
 */
using System;
using System.Reflection;
using Elvotix.Environment.TestTool.Domain.Attributes;

namespace Elvotix.Environment.TestTool.Domain.Execution
{
    public sealed class TestCategoryInfo : IEquatable<TestCategoryInfo>
    {
        public TestCategoryInfo(Assembly assembly)
        {
            Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));

            var categoryInfo = Assembly.GetCustomAttribute<TestCategoryInfoAttribute>();
            // Without the attribute, or with a null Title, the assembly's full name is used; Icon
            // stays null.
            Title = categoryInfo?.Title ?? assembly.FullName;
            Icon = categoryInfo?.Icon;
        }

        public Assembly Assembly { get; }

        public string Title { get; }

        public string Icon { get; }

        public override int GetHashCode() => Assembly.GetHashCode();

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires an exact type match; because the class is sealed this only rejects objects
            // of other types.
            if (obj.GetType() != GetType())
                return false;

            return Equals((TestCategoryInfo) obj);
        }

        public bool Equals(TestCategoryInfo other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Assembly.Equals(other.Assembly);
        }
    }
}
