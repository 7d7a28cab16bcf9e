/*
 * Puts file operations behind IFileClient, so the same calls work on the local disk or on a remote
 * host over SFTP. LocalClient maps each call onto System.IO. SftpClientWrapper extends SSH.NET's
 * SftpClient, connecting when constructed and disconnecting when finalized. Copy always reads a
 * local source file, and for SFTP it builds the remote parent folders before uploading.
 */
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.IO;
using System.Linq;

namespace DortaTor.EvalClient
{
    interface IFileClient : IDisposable
    {
        // Copy the local file `src` to `dst`
        void Copy(string src, string dst);
        // Check if a file or directory exists at `path`
        bool Exists(string path);
        // File or directory at `path` is a directory
        bool IsDirectory(string path);
        // Create a directory (and any needed directories above it)
        void CreateDirectory(string path);
        // Delete a file or directory
        void Delete(string path);
        // List the contents (files and directories) of `path`
        string[] ListDirectory(string path);
    }

    class LocalClient : IFileClient
    {
        /// <summary>
        /// File.Copy does not overwrite, so an existing dst throws, and missing parent folders are
        /// not created here.
        /// </summary>
        public void Copy(string src, string dst) { File.Copy(src, dst); }
        public bool Exists(string path) { return File.Exists(path) || Directory.Exists(path); }
        public bool IsDirectory(string path) { return Directory.Exists(path); }
        public void CreateDirectory(string path) { Directory.CreateDirectory(path); }
        public void Delete(string path)
        {
            if (IsDirectory(path))
            {
                // This delete is non-recursive, so only an empty directory can be removed.
                Directory.Delete(path);
            }
            else
            {
                File.Delete(path);
            }
        }
        public string[] ListDirectory(string path)
        { return Directory.GetFiles(path).Concat(Directory.GetDirectories(path)).ToArray(); }
        public void Dispose() { }
    }

    class SftpClientWrapper : SftpClient, IFileClient
    {
        public SftpClientWrapper(string host, string username, string password)
            : base(host, username, password)
        {
            // The client connects at construction, so it can be used straight away.
            Connect();
        }
        ~SftpClientWrapper()
        {
            Disconnect();
        }
        public void Copy(string src, string dst)
        {
            // Path.GetDirectoryName may return backslashes on Windows, so CreateDirectory converts
            // them to slashes before making any missing remote folders.
            CreateDirectory(Path.GetDirectoryName(dst));
            using (FileStream fileStr = File.OpenRead(src))
            {
                UploadFile(fileStr, dst);
            }
        }
        public bool IsDirectory(string path) { return Get(path).IsDirectory; }
        public void CreateDirectory(string directoryToMake)
        {
            directoryToMake = directoryToMake.Replace('\\', '/');
            if (base.Exists(directoryToMake))
            {
                return;
            }

            // For example, "\data\run\" becomes "/data/run/" and splits into "", "data", "run",
            // "". Blank parts are skipped, so "/data" and then "/data/run" are created if missing.
            // The path is always rebuilt from the root.
            String[] directories = directoryToMake.Split(new char[] { '/' });

            string currentPath = string.Empty;
            foreach (var directory in directories)
            {
                if (!String.IsNullOrWhiteSpace(directory))
                {
                    currentPath += "/" + directory;
                    if (!Exists(currentPath))
                    {
                        base.CreateDirectory(currentPath);
                    }
                }
            }
        }
        public string[] ListDirectory(string path)
        {
            // The null argument passes no progress callback, and only each entry's full remote
            // path is kept.
            return ListDirectory(path, null).Select(file => file.FullName).ToArray();
        }

        /// <summary>
        /// These explicit interface members forward to SftpClient's own Exists and Delete.
        /// </summary>
        bool IFileClient.Exists(string path) { return base.Exists(path); }
        void IFileClient.Delete(string path) { base.Delete(path); }
    }
}
