/*
 * Keeps one boxed true and one boxed false, so Box hands back a shared object instead of
 * allocating a new box on each call.
 */
using System.Diagnostics.CodeAnalysis;

namespace Elvotix.Environment.TestTool.UI.Common
{
    [ExcludeFromCodeCoverage]
    public static class BooleanBoxes
    {
        public static readonly object TrueBoxedValue = true;
        public static readonly object FalseBoxedValue = false;
        public static object Box(bool value)
        {
            return value ? TrueBoxedValue : FalseBoxedValue;
        }
    }
}
