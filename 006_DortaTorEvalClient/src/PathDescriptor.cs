/*
 * Base for path descriptors that carry a path plus the host and credentials used to reach it.
 * Local paths are checked with System.IO. Other hosts are queried through the per-host SFTP client
 * that SftpClientFactory caches, so each check reuses one connection.
 */
using System;
using System.IO;

namespace DortaTor.EvalClient
{
    public abstract class PathDescriptor
    {
        public string Host { get; }
        public string Username { get; }
        public string Password { get; }

        public string FullPath { get; }
        public abstract void Delete();

        /// <summary>
        /// Host defaults to localhost with empty credentials, so a bare path is treated as local.
        /// </summary>
        public PathDescriptor(string fullPath, string host = "localhost", string username = "", string password = "")
        {
            if (String.IsNullOrWhiteSpace(host))
                throw new ArgumentException("host is null or empty");

            if (String.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentNullException("path is null or empty");

            Host = host;
            Username = username;
            Password = password;
            // Separators are normalised to forward slashes, as SFTP paths need. For example,
            // dir\sub\a.bin becomes dir/sub/a.bin.
            FullPath = fullPath.Replace('\\', '/');
        }

        public bool IsLocal {
            get { return "localhost" == Host || "127.0.0.1" == Host; }
        }

        public bool Exists {
            get {
                if (IsLocal) {
                    // True for either a file or a directory at the path.
                    return File.Exists(FullPath) || Directory.Exists(FullPath);
                } else {
                    var client = SftpClientFactory.Get(Host, Username, Password);
                    return client.Exists(FullPath);
                }
            }
        }

        public bool IsDirectory {
            get {
                if (IsLocal) {
                    return Directory.Exists(FullPath);
                } else {
                    var client = SftpClientFactory.Get(Host, Username, Password);
                    var info = client.Get(FullPath);
                    return info.IsDirectory;
                }
            }
        }
    }
}
