/*
 * Routes assembly loading through one AssemblyLoadContext. By default that is the default context,
 * so assemblies loaded here resolve alongside the application's own.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Elvotix.Environment.TestTool.Platform.Runtime
{
    [ExcludeFromCodeCoverage]
    public sealed class ContextAssemblyLoader : IAssemblyLoader
    {
        /// <summary>
        /// Chaining to the other constructor keeps the null check in one place.
        /// </summary>
        public ContextAssemblyLoader() : this(AssemblyLoadContext.Default)
        {
        }

        public ContextAssemblyLoader(AssemblyLoadContext context)
        {
            Context = context ?? throw new System.ArgumentNullException(nameof(context));
        }

        public AssemblyLoadContext Context { get; }

        public Assembly LoadFromAssemblyName(AssemblyName assemblyName)
        {
            return Context.LoadFromAssemblyName(assemblyName);
        }

        public Assembly LoadFromAssemblyPath(string path)
        {
            return Context.LoadFromAssemblyPath(path);
        }

        public Assembly LoadFromStream(Stream assembly)
        {
            return Context.LoadFromStream(assembly);
        }
    }
}
