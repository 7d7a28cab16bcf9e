/*
 * Describes one local or SFTP file and parses a version from its name, written as an underscore
 * followed by at least three dot-separated numbers. The name properties strip that version or the
 * extension, and Version turns it into a System.Version. The stream and delete members branch on
 * IsLocal and use SftpClientFactory clients, while MakeExecutable opens its own SSH connection.
 */
namespace DortaTor.EvalClient
{
	using System.IO;
	using System.Text.RegularExpressions;

	using Renci.SshNet;
	using Renci.SshNet.Sftp;

	public class FileDescriptor : PathDescriptor
	{
		/// <summary>
		/// Needs three or more numeric parts: "_1.3.34" matches, "_1.3" does not.
		/// </summary>
		private const string VersionRegexString = @"_(\d+\.){2,}\d+";
		private static Regex VersionRegex = new Regex(VersionRegexString);
		private static Regex EndsWithVersionRegex = new Regex(VersionRegexString + "$");

		public FileDescriptor(string fullPath, string host = "localhost", string username = "", string password = "") : base(fullPath, host, username, password)
		{
		}

		public string FileName
		{
			get
			{
				return Path.GetFileName(this.FullPath);
			}
		}

		/// <summary>
		/// The extension is removed before the trailing version: "tool_1.2.3.tgz" becomes
		/// "tool_1.2.3" and then "tool".
		/// </summary>
		public string BaseFileName
		{
			get
			{
				return EndsWithVersionRegex.Replace(this.FileNameWithoutExtension, "");
			}
		}

		public string FileNameWithoutExtension
		{
			get
			{
				if (this.EndsWithVersion)
				{
					// This function was meant to be used for '*.tgz' files. 'Path.GetFileNameWithoutExtension()' returns incorrect results if file name ends with a period and numbers
					// "notified_eros_1.3.34" would return "notified_eros_1.3"
					return this.FileName;
				}
				else
				{
					return Path.GetFileNameWithoutExtension(this.FileName);
				}
			}
		}

		/// <summary>
		/// Removes every version run anywhere in the name but keeps the extension, so
		/// "tool_1.2.3.tgz" becomes "tool.tgz".
		/// </summary>
		public string FileNameWithoutVersion
		{
			get
			{
				return VersionRegex.Replace(this.FileName, "");
			}
		}

		public System.Version Version
		{
			get
			{
				if (string.IsNullOrEmpty(this.VersionString))
				{
					return null;
				}

				var versionParts = this.VersionString.Split('.');
				return new System.Version(string.Join(".", versionParts, 0, System.Math.Min(versionParts.Length, 4)));
			}
		}

		public string VersionString
		{
			get
			{
				// Takes the first match only; when nothing matches the result is an empty string.
				return VersionRegex.Match(this.FileName).Value.TrimStart('_');
			}
		}

		public bool EndsWithVersion
		{
			get
			{
				return EndsWithVersionRegex.Match(this.FileName).Success;
			}
		}
		
		public Stream GetReadableStream()
		{
			if (this.IsLocal)
			{
				return File.Open(this.FullPath, FileMode.Open, FileAccess.Read);
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
				return sftpClient.Open(this.FullPath, FileMode.Open, FileAccess.Read);
			}
		}

		/// <summary>
		/// FileMode.Create truncates an existing file or creates a new one.
		/// </summary>
		public Stream GetWritableStream()
		{
			if (this.IsLocal)
			{
				return File.Open(this.FullPath, FileMode.Create, FileAccess.Write);
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);

				return sftpClient.Open(this.FullPath, FileMode.Create, FileAccess.Write);
			}
		}

		public IDirectoryDescriptor GetDirectoryDescriptor()
		{
			var basePath = Path.GetDirectoryName(this.FullPath);
			return new DirectoryDescriptor(basePath, this.Host, this.Username, this.Password);
		}

		/// <summary>
		/// Local files are left unchanged. Each embedded single quote becomes '\'' inside the
		/// quoted path, so the remote shell receives the path as one literal argument.
		/// </summary>
		public void MakeExecutable()
		{
			if (!this.IsLocal)
			{
				var ssh = new SshClient(this.Host, this.Username, this.Password);
				ssh.Connect();
				ssh.RunCommand("chmod +x '" + this.FullPath.Replace("'", "'\\''") + "'");
				ssh.Disconnect();
			}
		}

		/// <summary>
		/// The remote branch checks Exists first, so a missing remote file is skipped.
		/// </summary>
		public override void Delete()
		{
			if (this.IsLocal)
			{
				File.Delete(this.FullPath);
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
				if (sftpClient.Exists(this.FullPath))
				{
					sftpClient.DeleteFile(this.FullPath);
				}
			}
		}
	}
}
