/*
 * Turns a zip or acezip file into a NuGet physical file system. It extracts the archive into a new
 * folder under the application temp data folder, and that folder becomes the root. For example,
 * "plugins.acezip" is extracted to a random folder followed by a subfolder named "plugins.acezip".
 * Dispose deletes the extracted folder and everything under it.
 */
using System;
using System.IO;
using NuGet;
using ICSharpCode.SharpZipLib.Zip;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// A file system that loads files and dependencies and properties stored in a zip file.
    /// </summary>
    internal sealed class ZipFileSystem : PhysicalFileSystem, IDisposable
    {
        public ZipFileSystem(string path)
            : base(CreateRoot(path)) { }

        public void Dispose()
        {
            if (DirectoryExists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        private static string CreateRoot(string path)
        {
            try
            {
                // A missing file and any extraction error both reach the caller as a
                // FileLoadException, with the original error kept as the inner exception.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new FileLoadException("File \"{0}\" does not exist.".FormatCurrent(path));
                }
                var unzipped = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName(), Path.GetFileName(path));
                if (Directory.Exists(unzipped))
                {
                    Directory.Delete(unzipped, true);
                }
                var fastZip = new FastZip();
                fastZip.ExtractZip(path, unzipped, null);
                return unzipped;
            }
            catch (Exception e)
            {
                throw new FileLoadException(e.Message, e);
            }
        }
    }
}
