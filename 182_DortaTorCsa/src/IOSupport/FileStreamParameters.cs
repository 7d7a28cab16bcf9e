/*
 * Bundles the mode, access and sharing settings used to open a file stream. Each instance is
 * immutable once built.
 */
using System.IO;

namespace DortaTor.Csa.IOSupport
{
    public class FileStreamParameters
    {
        public FileStreamParameters(FileMode fileMode) 
        {
            this.FileMode = fileMode;
            // Open gets read-only access and every other mode gets ReadWrite. Sharing is None in
            // both shorter constructors.
            this.FileAccess = this.FileMode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite;
            this.FileShare = FileShare.None;
        }

        public FileStreamParameters(FileMode fileMode, FileAccess fileAccess) 
        {
            this.FileMode = fileMode;
            this.FileAccess = fileAccess;
            this.FileShare = FileShare.None;
        }

        public FileStreamParameters(FileMode fileMode, FileAccess fileAccess, FileShare fileShare) 
        {
            this.FileMode = fileMode;
            this.FileAccess = fileAccess;
            this.FileShare = fileShare;
        }

        /// <summary>
        /// Each read of these properties builds a new instance. The read default lets other readers
        /// open the file at the same time, while the write default locks it exclusively.
        /// </summary>
        public static FileStreamParameters DefaultRead => new FileStreamParameters(FileMode.Open, FileAccess.Read, FileShare.Read);

        public static FileStreamParameters DefaultWrite => new FileStreamParameters(FileMode.Create, FileAccess.ReadWrite, FileShare.None);

        public FileMode FileMode { get; }

        public FileShare FileShare { get; }

        public FileAccess FileAccess { get; }
    }
}
