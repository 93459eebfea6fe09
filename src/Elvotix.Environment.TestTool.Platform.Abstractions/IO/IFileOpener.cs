/*
 * Opens a named file, with optional arguments that default to null.
 */
using System;

namespace Elvotix.Environment.TestTool.Platform.IO
{
    public interface IFileOpener
    {
        void Open(String fileName, String arguments = null);
    }
}
