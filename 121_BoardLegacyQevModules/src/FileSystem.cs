/*
 * Adapts IFileSystem to the Csa file helpers, asking each to throw on failure. Whole files are
 * read as text through File.ReadAllText.
 */
using DortaTor.Csa;
using System.IO;

namespace Board.LegacyQevModules
{
    public class FileSystem : IFileSystem
    {
        public void EnsureDirectoryExists(string path)
        {
            DortaTor.Csa.FileSystem.EnsureDirectoryExists(path, ExceptionAction.Throw);
        }

        public void DeleteDirectory(string path)
        {
            DortaTor.Csa.FileSystem.DeleteDirectory(path, false, ExceptionAction.Throw);
        }

        public string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public void DeleteFile(string path)
        {
            DortaTor.Csa.FileSystem.DeleteFile(path, ExceptionAction.Throw);
        }
    }
}
