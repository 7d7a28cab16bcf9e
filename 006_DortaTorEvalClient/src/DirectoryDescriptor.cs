/*
 * Directory operations on a path that is either local or reached over SFTP; each member branches
 * on IsLocal and gets a client from SftpClientFactory for the host and credentials. Besides
 * listing, creating and deleting, it finds the newest versioned file for a base name. Names
 * carrying an underscore-prefixed version are grouped by the name with that version removed, and
 * FileDescriptor.Version orders each group. DeleteRecursive deletes files first, then
 * subdirectories, then the emptied directory itself.
 */
namespace DortaTor.EvalClient
{
	using Renci.SshNet;
	using Renci.SshNet.Sftp;

	using System;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	public class DirectoryDescriptor : PathDescriptor, IDirectoryDescriptor
	{
		/// <summary>
		/// Searches right to left, so the last version-like run in a name is found; in
		/// "tool_1.4.0.tgz" it matches "_1.4.0." including the dot before the extension.
		/// </summary>
		private static Regex SemanticVersionRegex = new Regex(@"_(\d+\.?)+", RegexOptions.RightToLeft);

		public DirectoryDescriptor(string fullPath, string host = "localhost", string username = "", string password = "") : base(fullPath, host, username, password)
		{
		}

		public DirectoryDescriptor(PathDescriptor path) : this(path.FullPath, path.Host, path.Username, path.Password)
		{
		}

		public bool Empty
		{
			get
			{
				if (this.IsLocal)
				{
					// Returns true when the directory has no files; the local branch ignores
					// subdirectories.
					return Directory.GetFiles(this.FullPath).Count() == 0;
				}
				else
				{
					var sftpclient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
					// The remote listing counts every entry, including directories, but not the "."
					// or ".." entries the server returns.
					return sftpclient.ListDirectory(this.FullPath, null).Count(f => f.Name != "." && f.Name != "..") == 0;
				}
			}
		}

		/// <summary>
		/// Returns early when the directory exists. Remotely, each prefix of the '/'-split path is
		/// created in turn from the root, so missing parents are made first; empty segments from
		/// leading or doubled slashes are skipped.
		/// </summary>
		public void Create()
		{
			if (this.Exists == true)
			{
				return;
			}

			if (this.IsLocal)
			{
				Directory.CreateDirectory(this.FullPath);
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);

				char remoteFileSeparator = '/';
				var pathSegments = this.FullPath.Split(remoteFileSeparator);
				var pathAtSegment = string.Empty;

				foreach (var pathSegment in pathSegments)
				{
					if (string.IsNullOrWhiteSpace(pathSegment))
					{
						continue;
					}

					pathAtSegment += remoteFileSeparator + pathSegment;

					if (!sftpClient.Exists(pathAtSegment))
					{
						sftpClient.CreateDirectory(pathAtSegment);
					}
				}
			}
		}

		/// <summary>
		/// The remote listing keeps only regular files, so directories and the "." and ".." entries
		/// are dropped.
		/// </summary>
		public virtual string[] GetFiles()
		{
			if (this.IsLocal)
			{
				return Directory.GetFiles(this.FullPath);
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
				return sftpClient.ListDirectory(this.FullPath).Where(file => file.IsRegularFile).Select(file => file.FullName).ToArray();
			}
		}

		public string[] GetDirectories()
		{
			if (this.IsLocal)
			{
				return Directory.GetDirectories(this.FullPath);
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
				return sftpClient.ListDirectory(this.FullPath).Where(file => file.IsDirectory).Select(file => file.FullName).ToArray();
			}
		}

		public string[] GetLatestFilesOnly()
		{
			// Only names containing a version run are kept before grouping.
			string[] files = Array.FindAll(this.GetFiles(), f => SemanticVersionRegex.Matches(Path.GetFileName(f)).Count > 0);

			var result = new System.Collections.Generic.List<string>();

			var seenFiles = new System.Collections.Generic.List<string>();
			foreach (var file in files)
			{
				// Replacing the version with a dot keeps the extension separate: "tool_1.2.0.tgz"
				// and "tool_1.10.0.tgz" both become "tool.tgz", so one entry is returned for that
				// group, the 1.10.0 file, in first-seen order.
				var baseFileName = SemanticVersionRegex.Replace(file, ".", 1).TrimEnd('.');
				if (!seenFiles.Contains(baseFileName))
				{
					seenFiles.Add(baseFileName);
					result.Add(this.GetLatestFileVersion(baseFileName));
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Local results list files before directories; the remote listing is unfiltered and can
		/// include the "." and ".." entries that Empty skips.
		/// </summary>
		public string[] ListDirectory()
		{
			if (this.IsLocal)
			{
				return Directory.GetFiles(this.FullPath).Concat(Directory.GetDirectories(this.FullPath)).ToArray();
			}
			else
			{
				var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
				return sftpClient.ListDirectory(this.FullPath).Select(file => file.FullName).ToArray();
			}
		}

		/// <summary>
		/// Throws when the directory is missing or nothing matches. Only the file-name part of the
		/// argument is used, split on dots, and compared with each versioned name after the same
		/// version-to-dot replacement that GetLatestFilesOnly uses.
		/// </summary>
		public string GetLatestFileVersion(string fileNameWithoutVersion)
		{
			if (this.Exists == false)
			{
				throw new DirectoryNotFoundException($"Search directory {this.FullPath} not found");
			}

			string fileNameOnly    = Path.GetFileName(fileNameWithoutVersion);
			string[] splitFilename = fileNameOnly.Split('.');

			string[] filesAsArray = this.GetFiles();

			filesAsArray = Array.FindAll(filesAsArray, f => SemanticVersionRegex.Matches(Path.GetFileName(f)).Count > 0);
			filesAsArray = Array.FindAll(filesAsArray, f => SemanticVersionRegex.Replace(Path.GetFileName(f), ".", 1).TrimEnd('.').Split('.').SequenceEqual(splitFilename));

			if (filesAsArray.Length == 0)
			{
				throw new FileNotFoundException("No files found matching base filename " + fileNameWithoutVersion);
			}

			// Names whose version has fewer than three parts get a null Version and sort first, so
			// the last entry holds the highest version.
			filesAsArray = filesAsArray.OrderBy(x => new FileDescriptor(x).Version).ToArray();

			return filesAsArray[filesAsArray.Length - 1];
		}

		public FileDescriptor GetFileDescriptor(string fileName)
		{
			return new FileDescriptor(Path.Combine(this.FullPath, fileName), this.Host, this.Username, this.Password);
		}

		/// <summary>
		/// Neither call is recursive, so the directory must already be empty; DeleteRecursive
		/// empties it first.
		/// </summary>
		public override void Delete()
		{
			if (this.Exists == true)
			{
				if (this.IsLocal)
				{
					Directory.Delete(this.FullPath);
				}
				else
				{
					var sftpClient = SftpClientFactory.Get(this.Host, this.Username, this.Password);
					if (sftpClient.Exists(this.FullPath))
					{
						sftpClient.DeleteDirectory(this.FullPath);
					}
				}
			}
		}

		public void DeleteRecursive()
		{
			if (this.Exists == true)
			{
				// Removing files also removes directories in the SSH implementation so filter the calls to only be on files.
				var relativeFilePaths = Array.FindAll(this.GetFiles(), f => !f.EndsWith("..") && !f.EndsWith("."));

				foreach (var relativeFilePath in relativeFilePaths)
				{
					// Only the name is kept and recombined with this directory by
					// GetFileDescriptor, so the host and credentials carry over.
					var absoluteFilePath = Path.GetFileName(relativeFilePath);
					this.GetFileDescriptor(absoluteFilePath).Delete();
				}

				// Each subdirectory is emptied and removed with the same host and credentials
				// before this directory is deleted.
				foreach (var directory in Array.FindAll(this.GetDirectories(), d => !d.EndsWith("..") && !d.EndsWith(".")))
				{
					new DirectoryDescriptor(directory, this.Host, this.Username, this.Password).DeleteRecursive();
				}

				this.Delete();
			}
		}
	}
}
