/*
 * Loads an Assembly from an AssemblyName, a file path or a Stream holding its image.
 */
using System.IO;
using System.Reflection;

namespace Elvotix.Environment.TestTool.Platform.Runtime
{
    public interface IAssemblyLoader
    {
        Assembly LoadFromAssemblyName(AssemblyName assemblyName);
        Assembly LoadFromAssemblyPath(string path);
        Assembly LoadFromStream(Stream assembly);
    }
}
