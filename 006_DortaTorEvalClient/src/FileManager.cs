using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;
using DortaTor.Flags;

namespace DortaTor.EvalClient
{
    /// <summary>
    /// Static entry points for copying files and directory trees between local paths and remote
    /// hosts; each descriptor carries its own host and credentials.
    /// </summary>
    public static class FileManager
    {
        public static void Copy(FileDescriptor src, FileDescriptor dst)
        {
            Copy(src, dst, false);
        }

        /// <summary>
        /// Refuses to replace an existing destination unless overwrite is set; a failed delete is
        /// wrapped so the destination path shows in the message.
        /// </summary>
        public static void Copy(FileDescriptor src, FileDescriptor dst, bool overwrite)
        {
            if (dst.Exists) {
                if (overwrite) {
                    try {
                        dst.Delete();
                    } catch (Exception ex) {
                        throw new IOException("Failed to delete existing file '" + dst.FullPath + "'. See inner exception for details.", ex);
                    }
                } else {
                    throw new IOException("Destination file '" + dst.FullPath + "' exists");
                }
            }

            // The source is opened before the destination directory is created, so a missing
            // source throws before anything is made at the destination.
            using (var source = src.GetReadableStream()) {
                // Make sure the destination path to the file exists and then write it.
                dst.GetDirectoryDescriptor().Create();
                using (var destination = dst.GetWritableStream()) {
                    // Data is streamed in 1024-byte chunks, so a whole file is never held in
                    // memory; only the bytes actually read are written.
                    byte[] buffer = new byte[1024];
                    int read = 0;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0) {
                        destination.Write(buffer, 0, read);
                    }
                }   
            }
        }

        public static void Copy(FileDescriptor src, DirectoryDescriptor dst)
        {
            Copy(src, dst, false);
        }

        public static void Copy(FileDescriptor src, DirectoryDescriptor dst, bool overwrite)
        {
            // The destination keeps the source's file name inside the given directory.
            Copy(src, dst.GetFileDescriptor(src.FileName), overwrite);
        }


        /// <summary>
        /// Returns false only when the disk space check finds too little room; in that case nothing
        /// is copied. Otherwise it returns true after copying.
        /// </summary>
        public static bool Copy(DirectoryDescriptor srcDir, DirectoryDescriptor dstDir, FileCopyPreferences preferences)
        {
            List<string> srcFiles = new List<string>();

            // Depending on preference, get all files in the source dir, or just the latest files
            Func<DirectoryDescriptor, string[]> getFilesShallow;
            if (preferences.LatestVersionOnly) {
                getFilesShallow = dir => dir.GetLatestFilesOnly();
            } else {
                getFilesShallow = dir => dir.GetFiles();
            }

            // Gather all files in the source directory tree
            AggregateFilesInDirectoryTree(srcDir, srcFiles, getFilesShallow);

            // Remove anything to exclude
            var excludeExtensions = preferences.Exclude.GetEnumerable()
                .SelectMany(fileFilter => fileFilter.ToFileExtension());
            // Extensions are compared without the leading dot and without regard to case, so
            // "FILE.BIN" is excluded by a BIN filter just like "file.bin".
            srcFiles = srcFiles.Where(fileName => !excludeExtensions.Contains(new FileInfo(fileName).Extension.TrimStart('.'), StringComparer.OrdinalIgnoreCase)).ToList();


            List<string> filesToCopy = new List<string>();

            // Exclude files that already exist at the destination, unless overwriting
            foreach (string srcFile in srcFiles) {
                // The destination path is the source path with the source root swapped for the
                // destination root. Only the leading occurrence of the root is removed.
                string dstFile = dstDir.FullPath + (srcFile.StartsWith(srcDir.FullPath, StringComparison.Ordinal) ? srcFile.Substring(srcDir.FullPath.Length) : srcFile.Replace(srcDir.FullPath, String.Empty));
                FileDescriptor src = new FileDescriptor(srcFile, srcDir.Host, srcDir.Username, srcDir.Password);
                FileDescriptor dst = new FileDescriptor(dstFile, dstDir.Host, dstDir.Username, dstDir.Password);

                // Create the directory
                dst.GetDirectoryDescriptor().Create();

                // Files that already exist at the destination are dropped here unless
                // OverwriteExisting is set. Destination directories are still created for them.
                if (preferences.OverwriteExisting || !dst.Exists) {
                    filesToCopy.Add(srcFile);
                }
            }

            // If user wants to check that the disk isn't too full before copying and we have enough space
            if (preferences.CheckDiskSpace) {
                // Sizes are read through the local file system, so this sum assumes the source
                // files are local.
                long numBytesToCopy = filesToCopy.Select(fileName => new System.IO.FileInfo(fileName).Length).Sum();
                using (SshClient client = new SshClient(dstDir.Host, dstDir.Username, dstDir.Password)) {
                    client.Connect();
                    // Get disk usage on the target (df -h)
                    // -h:
                    //  "Human-readable output.Use unit suffixes: Byte, Kibibyte(K),
                    //  Mebibyte(M), Gibibyte(G), Tebibyte(T), Pebibyte(P), Exbibyte(E),
                    //  Zebibyte(Z), Yobibyte(Y)."
                    //  Defaults to units of 1,024 bytes (1 kB)
                    //
                    // Sample output of "df -h /":
                    //Filesystem             Size   Used  Avail Use% Mounted on
                    // /dev/sda6              25G   13G   11G  53% /
                    //
                    // The option -P is supposed to make parsing easier, but does not work on DT1
                    var cmd = client.CreateCommand("df -h /home/analog | tail -1");
                    cmd.Execute();
                    // If df fails, the check is skipped and the copy goes ahead.
                    if (cmd.ExitStatus == 0) {
                        var bytesFree = DiskUsageParser.ParseDiskUsage(cmd.Result);
                        if (bytesFree < numBytesToCopy) {
                            return false;
                        }
                    }
                }
            }

            // Descriptors are built again here, because only the path strings were kept from the
            // first pass.
            foreach (var srcFile in filesToCopy) {
                string dstFile = dstDir.FullPath + (srcFile.StartsWith(srcDir.FullPath, StringComparison.Ordinal) ? srcFile.Substring(srcDir.FullPath.Length) : srcFile.Replace(srcDir.FullPath, String.Empty));
                FileDescriptor src = new FileDescriptor(srcFile, srcDir.Host, srcDir.Username, srcDir.Password);
                FileDescriptor dst = new FileDescriptor(dstFile, dstDir.Host, dstDir.Username, dstDir.Password);

                // Copy it with options (overwrite or not)
                Copy(src, dst, preferences.OverwriteExisting);
            }
            
            return true;
        }

        public static void Copy(DirectoryDescriptor src, DirectoryDescriptor dst)
        {
            // The default copies every version of every file, with no disk space check.
            Copy(src, dst, true);
        }

        public static void Copy(DirectoryDescriptor srcDir, DirectoryDescriptor dstDir, bool copyAll)
        {
            Copy(srcDir, dstDir, copyAll, false);
        }

        public static bool Copy(DirectoryDescriptor srcDir, DirectoryDescriptor dstDir, bool copyAll, bool diskSafe)
        {
            // copyAll false means only the latest version of each file is copied; nothing is
            // excluded.
            return Copy(srcDir, dstDir, new FileCopyPreferences { CheckDiskSpace = diskSafe, LatestVersionOnly = !copyAll, Exclude = FileFilters.None });
        }

        /// <summary>
        /// Depth-first walk that appends files to the caller's list; child directories inherit the
        /// parent's host and credentials.
        /// </summary>
        private static void AggregateFilesInDirectoryTree(DirectoryDescriptor sourceDirectory, List<string> files, Func<DirectoryDescriptor, string[]> getFilesShallow)
        {
            // Add all files in the directory tree. We cannot cache/use member variables here since it's recursive
            files.AddRange(getFilesShallow(sourceDirectory));

            // Recursively get all directories
            foreach (string fullname in sourceDirectory.GetDirectories()) {
                DirectoryDescriptor src = new DirectoryDescriptor(fullname, sourceDirectory.Host, sourceDirectory.Username, sourceDirectory.Password);

                // Recurse deeper into the tree
                AggregateFilesInDirectoryTree(src, files, getFilesShallow);
            }
        }
    }
}
