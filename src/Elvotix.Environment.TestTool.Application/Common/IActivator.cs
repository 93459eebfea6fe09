using System;

namespace Elvotix.Environment.TestTool.Application.Common
{
    /// <summary>
    /// Create instances of a given type.
    /// </summary>
    public interface IActivator
    {
        /// <summary>
        /// Creates an instance of <paramref name="instanceType"/>.
        /// </summary>
        /// <param name="instanceType">Type to instantiate.</param>
        /// <param name="parameters">Parameters to use during instantiation.</param>
        /// <returns>A new active instance of <paramref name="instanceType"/>.</returns>
        object CreateInstance(Type instanceType, params object[] parameters);

        /// <summary>
        /// Creates an instance of <typeparamref name="T"/> type.
        /// </summary>
        /// <typeparam name="T">Type to instantiate.</typeparam>
        /// <param name="parameters">Parameters to use during instantiation.</param>
        /// <returns>A new active instance of <typeparamref name="T"/>.</returns>
        T CreateInstance<T>(params object[] parameters);
    }
}
