using System;
using System.Linq;

namespace Elvotix.Environment.TestTool.Common.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Returns the closed base class or interface of <paramref name="type"/> built from
        /// <paramref name="openGeneric"/>, or null when the type has none.
        /// </summary>
        public static Type ExtractGenericType(this Type type, Type openGeneric)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == openGeneric)
                    return current;
            }

            return type.GetInterfaces()
                       .FirstOrDefault(@interface => @interface.IsGenericType && @interface.GetGenericTypeDefinition() == openGeneric);
        }
    }
}
