/*
 * Extracts static metadata from a concrete ITest type by reflection. The id comes from the full
 * type name, title, description and warning from TestInfoAttribute, and the parameters type from
 * an implemented IParameterizedTest<T>. Equality and hashing use only TestType, so the Category
 * passed in does not affect equality. TestCase relies on ParametersType to validate assigned
 * parameters.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Elvotix.Environment.TestTool.Common.Extensions;
using Elvotix.Environment.TestTool.Domain.Attributes;

namespace Elvotix.Environment.TestTool.Domain.Execution
{
    [DebuggerDisplay("{Id}")]
    public sealed class TestInfo : IEquatable<TestInfo>
    {
        /// <summary>
        /// Category defaults to one built from the test type's assembly; a null testType fails with
        /// NullReferenceException when reading Assembly, before IsTest runs.
        /// </summary>
        public TestInfo(Type testType) : this(testType, new TestCategoryInfo(testType.Assembly)) { }

        public TestInfo(Type testType, TestCategoryInfo category)
        {
            if (!IsTest(testType))
                throw new ArgumentException($"{testType} must be a concrete type and implement {nameof(ITest)} interface", nameof(testType));

            var testInfoAttribute = GetTestInfo(testType);

            TestType = testType;
            Id = GetTestId(testType);
            Title = GetTestTitle(testType, testInfoAttribute);
            Description = GetTestDescription(testInfoAttribute);
            Warning = GetTestWarning(testInfoAttribute);
            // Checked after the type validation, so an invalid type reports its ArgumentException
            // first even when category is also null.
            Category = category ?? throw new ArgumentNullException(nameof(category));
            ParametersType = GetParametersType(testType);
            IsParameterized = ParametersType != null;
        }

        public string Id { get; }

        public string Title { get; }

        public string Description { get; }

        public string Warning { get; }

        public TestCategoryInfo Category { get; }

        public Type TestType { get; }

        public Type ParametersType { get; }

        public bool IsParameterized { get; }

        public override int GetHashCode() => TestType.GetHashCode();

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (GetType() != obj.GetType())
                return false;

            return Equals((TestInfo) obj);
        }

        public bool Equals(TestInfo other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return TestType == other.TestType;
        }

        public static bool IsTest(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            // Interfaces count as abstract, so ITest itself and any interface are rejected, as is
            // an abstract base class implementing ITest.
            return !type.IsAbstract && typeof(ITest).IsAssignableFrom(type);
        }

        private static string GetTestId(Type type) => type.FullName;

        private static Type GetParametersType(Type type)
        {
            // When ExtractGenericType finds nothing the test is unparameterized and
            // IsParameterized becomes false; otherwise the first generic argument is taken, e.g.
            // IParameterizedTest<PingOptions> gives PingOptions.
            var parameterizedTestType = type.ExtractGenericType(typeof(IParameterizedTest<>));
            if (parameterizedTestType == null)
                return null;

            return parameterizedTestType.GetGenericArguments().FirstOrDefault();
        }

        private static TestInfoAttribute GetTestInfo(Type type) => type.GetCustomAttribute<TestInfoAttribute>();

        /// <summary>
        /// Blank or whitespace titles fall back to the short type name, unlike Id, which uses the
        /// namespace-qualified FullName.
        /// </summary>
        private static string GetTestTitle(Type type, TestInfoAttribute testInfo) => string.IsNullOrWhiteSpace(testInfo?.Title) ? type.Name : testInfo.Title;

        /// <summary>
        /// With no attribute, description and warning become empty strings; with the attribute they
        /// pass through unchanged and may be null.
        /// </summary>
        private static string GetTestDescription(TestInfoAttribute testInfo) => testInfo == null ? string.Empty : testInfo.Description;

        private static string GetTestWarning(TestInfoAttribute testInfo) => testInfo == null ? string.Empty : testInfo.Warning;
    }
}
