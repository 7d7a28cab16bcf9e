/*
 * Wraps file and directory operations so failures are reported one way, and callers choose through
 * an ExceptionAction whether a failure is thrown, logged or ignored. Each public FileSystem method
 * runs its work in PerformAction, which gives ThrowOnError a factory that builds an IOException
 * with a message and the original exception. The method catches that IOException and asks
 * CanHandleFileException whether to log it and return normally. Directory moves use a rename on
 * the same root and copy-then-delete across roots. FileSystemExtensions adds access-control
 * grants, tolerant listings, file probing and creation, and reading a file's or seekable stream's
 * last lines.
 */
namespace DortaTor.Csa
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.Security;
    using System.Security.Permissions;

    using DortaTor.Csa.Logging;
    using System.Collections.Generic;

    public static class FileSystem
    {
        /// <summary>
        /// Deleting a path that does not exist is not an error; the default action throws.
        /// </summary>
        public static void DeleteFile(string path, ExceptionAction action = ExceptionAction.Throw)
        {
            path.AssertNotNullOrEmpty(nameof(path));
            try
            {
                PerformAction(() =>
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }, "Could not delete file " + path);
            }
            catch (IOException io)
            {
                if (CanHandleFileException(io, action))
                    return;

                throw;
            }
        }

        /// <summary>
        /// recursive is passed to Directory.Delete, so with false only an empty directory can be
        /// removed; a missing directory is a no-op.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive, ExceptionAction action)
        {
            path.AssertNotNullOrEmpty(nameof(path));
            try
            {
                PerformAction(() =>
                {
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, recursive);
                    }
                }, "Could not delete directory " + path);
            }
            catch (IOException io)
            {
                if (CanHandleFileException(io, action))
                    return;

                throw;
            }
        }

        public static void MoveDirectory(string source, string destination, ExceptionAction action)
        {
            MoveDirectory(source, destination, action, false);
        }

        /// <summary>
        /// The source must already exist as a directory. With merge false an existing destination
        /// is replaced; with merge true the source contents move into it, replacing files of the
        /// same name.
        /// </summary>
        public static void MoveDirectory(string source, string destination, ExceptionAction action, bool merge)
        {
            source.AssertNotNullOrEmpty(nameof(source));
            source.AssertDirectoryExists(nameof(source));
            destination.AssertNotNullOrEmpty(nameof(destination));

            try
            {
                PerformAction(() =>
                {
                    // nested is false on this first call so the drive roots get compared.
                    DoMoveDirectory(source, destination, action, merge, false);
                }, "Could not move directory " + source + " to " + destination);
            }
            catch (IOException io)
            {
                if (CanHandleFileException(io, action))
                    return;

                throw;
            }
        }

        /// <summary>
        /// If the directory does not exist attempts to create it.
        /// </summary>
        /// <param name="path">the directory to check for existence</param>
        /// <param name="action">the action to take if the directory cannot be created</param>
        public static void EnsureDirectoryExists(string path, ExceptionAction action = ExceptionAction.Throw)
        {
            path.AssertNotNullOrEmpty(nameof(path));
            try
            {
                PerformAction(() =>
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }, "Could not create directory " + path);
            }
            catch (IOException io)
            {
                if (CanHandleFileException(io, action))
                    return;

                throw;
            }
        }

        /// <summary>
        /// Clears the contents of the specified directory
        /// </summary>
        /// <param name="path">the directory to be cleared</param>
        /// <param name="action">the action to take when an error occurs</param>
        /// <remarks>throws <see cref="IOException"/> if the action is not set to log and continue</remarks>
        public static void ClearDirectory(string path, ExceptionAction action)
        {
            path.AssertNotNullOrEmpty(nameof(path));
            try
            {
                PerformAction(() =>
                {
                    // Only the contents are removed, files first and then each subdirectory
                    // recursively, while the directory itself remains. A missing path fails here
                    // and is handled by action.
                    Directory.GetFiles(path).ToList().ForEach(x => File.Delete(x));
                    Directory.GetDirectories(path).ToList().ForEach(x => Directory.Delete(x, true));
                }, "Could not clear directory file " + path);
            }
            catch (IOException io)
            {
                if (CanHandleFileException(io, action))
                    return;

                throw;
            }
        }

        /// <summary>
        /// Probes readability by opening and at once closing the file; exclusive demands
        /// FileShare.None, so any other open handle makes it fail. A blank path returns false
        /// without touching the disk.
        /// </summary>
        public static bool CanReadFile(string path, bool exclusive)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                PerformAction(() =>
                {
                    using (File.Open(path, FileMode.Open, FileAccess.Read, exclusive ? FileShare.None : FileShare.Read))
                    {
                        // Intentionally left blank
                    }
                }, $"Could not open file {path} for exclusive read access!");

                return true;
            }
            catch (IOException io)
            {
                // Uses LogAndContinue, so a failure arriving as IOException is logged and turned
                // into false instead of being thrown.
                if (CanHandleFileException(io, ExceptionAction.LogAndContinue))
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Tests write access by creating a randomly named file; a directory that does not exist
        /// yields false without any error.
        /// </summary>
        public static bool IsDirectoryWritable(string dirPath, ExceptionAction action)
        {
            dirPath.AssertNotNullOrEmpty(nameof(dirPath));
            var retVal = false;
            try
            {
                PerformAction(() =>
                {
                    if (Directory.Exists(dirPath))
                    {
                        // Buffer size 1 and DeleteOnClose make the probe file disappear when the
                        // stream is disposed, leaving the directory as it was.
                        using (var fs = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                        {
                            // Intentionally left blank
                        }

                        retVal = true;
                    }
                }, "The specified path " + dirPath + " is not a directory, does not exist, or is not writeable");
            }
            catch (IOException io)
            {
                // retVal is still false at this point, because it is set only after the probe file
                // was created.
                if (CanHandleFileException(io, action))
                    return retVal;

                throw;
            }

            return retVal;
        }

        /// <summary>
        /// nested marks recursive calls made while merging; they skip the root comparison because
        /// the outer call already found both paths on one root.
        /// </summary>
        private static void DoMoveDirectory(string source, string destination, ExceptionAction action, bool merge, bool nested)
        {
            if (!nested)
            {
                // FileInfo is used only to reach each path's parent directory and its root. Roots
                // that differ, for example C:\ and D:\, cannot be bridged by Directory.Move, so
                // the copy path is taken.
                var sourceDirInfo = new FileInfo(source);
                var destinationDirInfo = new FileInfo(destination);
                if (!sourceDirInfo.Directory.Root.FullName.EqualsOrdinal(destinationDirInfo.Directory.Root.FullName, true))
                {
                    TraceLogger.WriteLine("Attempting copy for different disc");
                    DoMoveDirectoryDifferentDrive(source, destination, action, merge);
                    return;
                }
            }

            if (!Directory.Exists(destination))
            {
                // A missing destination lets a single rename do the whole move.
                Directory.Move(source, destination);
                return;
            }

            if (!merge)
            {
                // delete the destination directory
                DeleteDirectory(destination, true, action);

                // move over the top
                Directory.Move(source, destination);
                return;
            }

            // Merge: each file replaces any same-named file at the destination, and each
            // subdirectory is merged recursively. The emptied source is then removed
            // non-recursively, which succeeds only once everything inside has moved.
            var dirInfo = new DirectoryInfo(source);
            foreach (var file in dirInfo.GetFiles())
            {
                var destinationPath = Path.Combine(destination, file.Name);
                // DeleteFile ignores a missing target; it only clears the way for MoveTo, which
                // does not overwrite.
                DeleteFile(destinationPath, action);
                file.MoveTo(destinationPath);
            }

            foreach (var directory in dirInfo.GetDirectories())
            {
                DoMoveDirectory(directory.FullName, Path.Combine(destination, directory.Name), action, true, true);
            }

            DeleteDirectory(source, false, action);
        }

        /// <summary>
        /// Moves across roots by copying and then deleting, since a rename cannot span roots.
        /// </summary>
        private static void DoMoveDirectoryDifferentDrive(string source, string destination, ExceptionAction action, bool merge)
        {
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            // Without merge the destination is wiped and then rebuilt by calling this method with
            // merge true, whose first step recreates the directory just deleted.
            if (!merge)
            {
                // delete the destination directory
                DeleteDirectory(destination, true, action);

                // move over the top
                DoMoveDirectoryDifferentDrive(source, destination, action, true);

                return;
            }

            var directoryInfo = new DirectoryInfo(source);

            // save directories, as they will be deleted as soon as their files are moved
            var directories = directoryInfo.GetDirectories();

            // move files to destination
            directoryInfo.GetFiles().ForEach(f => f.CopyTo(Path.Combine(destination, f.Name), true));

            // recursively move directories
            directories.ForEach(folder =>
            {
                // Each subdirectory is copied recursively, and then that source subdirectory is
                // deleted.
                DoMoveDirectoryDifferentDrive(folder.FullName, Path.Combine(destination, folder.Name), action, merge);
                DeleteDirectory(folder.FullName, true, action);
            });

            // Files were copied, not moved, so the source tree is removed only here.
            DeleteDirectory(source, true, action);
        }

        private static void PerformAction(Action action, string failureMessage)
        {
            // Failures of every wrapped operation reach the public methods as an IOException
            // carrying failureMessage, which is what their catch blocks rely on.
            action.ThrowOnError(ex => new IOException(failureMessage, ex));
        }

        private static bool CanHandleFileException(Exception exception, ExceptionAction action)
        {
            // Both logging actions write the exception, LogAndThrow included.
            if (action == ExceptionAction.LogAndContinue || action == ExceptionAction.LogAndThrow)
            {
                TraceLogger.WriteLine(string.Format("{0}", exception));
            }

            // Returns true, meaning the exception is swallowed, for every action except Throw and
            // LogAndThrow.
            return action != ExceptionAction.LogAndThrow && action != ExceptionAction.Throw;
        }
    }

    public static class FileSystemExtensions
    {
        public static void GrantRightsToEveryone(this DirectoryInfo directory, System.Security.AccessControl.FileSystemRights rights)
        {
            directory.GrantRights(rights, System.Security.Principal.WellKnownSidType.WorldSid);
        }

        public static void GrantRights(this DirectoryInfo directory, System.Security.AccessControl.FileSystemRights rights, System.Security.Principal.WellKnownSidType sid)
        {
            // Uses inherit true, propagate false and clearExplicit false, so parent rules keep
            // flowing in and existing explicit rules stay.
            directory.GrantRights(rights, sid, true, false, false);
        }

        /// <summary>
        /// On Windows this loads or builds the directory's access rules and may remove explicit
        /// rules. It adds allow rules for the SID and sets whether parent rules are inherited. It
        /// then writes the rules back, or creates the directory with them, and may reset
        /// inheritance on all descendants. Any failure in that work is rethrown as
        /// InvalidOperationException.
        /// </summary>
        public static void GrantRights(this DirectoryInfo directory, System.Security.AccessControl.FileSystemRights rights, System.Security.Principal.WellKnownSidType sid, bool inherit, bool propagate, bool clearExplicit)
        {
            directory.AssertNotNull(nameof(directory));
            // A Unix file system (under Mono) has no access control lists to grant; its file modes decide access.
            // A missing directory is still created, as the Windows branch does.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                if (!directory.Exists)
                {
                    directory.Create();
                }

                return;
            }

            ((Action) (() =>
            {
                System.Security.AccessControl.DirectorySecurity security;
                if (directory.Exists)
                {
                    security = directory.GetAccessControl();
                    if (clearExplicit)
                    {
                        ClearExplicitAccess(security);
                    }
                }
                else
                {
                    security = new System.Security.AccessControl.DirectorySecurity();
                }

                // Using this instead of the "Everyone" string means we work on non-English systems.
                System.Security.Principal.SecurityIdentifier s = new System.Security.Principal.SecurityIdentifier(sid, null);
                // Three rules are added: one for the directory itself, an inherit-only
                // ContainerInherit rule for subdirectories and an inherit-only ObjectInherit rule
                // for files.
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(s, rights, System.Security.AccessControl.AccessControlType.Allow));
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(s, rights, System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.InheritOnly, System.Security.AccessControl.AccessControlType.Allow));
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(s, rights, System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.InheritOnly, System.Security.AccessControl.AccessControlType.Allow));
                // inherit true unprotects the list so parent rules flow in. False protects it and
                // drops inherited rules instead of copying them as explicit ones, since the second
                // argument is false.
                if (inherit)
                {
                    security.SetAccessRuleProtection(false, true);
                }
                else
                {
                    security.SetAccessRuleProtection(true, false);
                }

                if (directory.Exists)
                {
                    directory.SetAccessControl(security);
                }
                else
                {
                    // A directory that did not exist is created with the rules attached from the
                    // start.
                    directory.Create(security);
                }

                if (propagate)
                {
                    try
                    {
                        // Descendants lose their protection so they take up the new inheritable
                        // rules; with clearExplicit set, their own explicit rules are stripped
                        // too.
                        var items = directory.GetFileSystemInfos("*", System.IO.SearchOption.AllDirectories);
                        foreach (var dir in items.OfType<DirectoryInfo>())
                        {
                            var dSec = dir.GetAccessControl();
                            dSec.SetAccessRuleProtection(false, true);
                            if (clearExplicit)
                            {
                                ClearExplicitAccess(dSec);
                            }

                            dir.SetAccessControl(dSec);
                        }

                        foreach (var file in items.OfType<FileInfo>())
                        {
                            var fSec = file.GetAccessControl();
                            fSec.SetAccessRuleProtection(false, true);
                            if (clearExplicit)
                            {
                                ClearExplicitAccess(fSec);
                            }

                            file.SetAccessControl(fSec);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // If a descendant cannot be accessed, the grant is reapplied to each
                        // immediate subdirectory with the same arguments. Each of those calls
                        // propagates or falls back in the same way.
                        directory.GetDirectories().ForEach(d => GrantRights(d, rights, sid, inherit, propagate, clearExplicit));
                    }
                }
            }))
            .ThrowOnError(ex => new InvalidOperationException("Error granting rights to directory: " + ex.Message, ex));
        }

        /// <summary>
        /// Any exception is logged and reported as false, and subDirectories stays null.
        /// </summary>
        public static bool TryGetDirectories(this DirectoryInfo directoryInfo, out DirectoryInfo[] subDirectories)
        {
            subDirectories = null;
            try
            {
                subDirectories = directoryInfo.GetDirectories();
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("ACE was unable to retrieve subdirectories of " + directoryInfo.FullName);
                TraceLogger.WriteLine(ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only access and I/O errors are caught; in those cases fileInfos is an empty array rather
        /// than null, and other exception types propagate.
        /// </summary>
        public static bool TryGetFiles(this DirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, out FileInfo[] fileInfos)
        {
            fileInfos = null;
            try
            {
                fileInfos = directoryInfo.GetFiles(searchPattern, searchOption);
            }
            catch (UnauthorizedAccessException ex)
            {
                TraceLogger.WriteLine("ACE cannot access all files from " + directoryInfo.FullName + ".");
                TraceLogger.WriteLine(ex.Message);
                fileInfos = new FileInfo[] { };
                return false;
            }
            catch (IOException ex)
            {
                TraceLogger.WriteLine("ACE was unable to retrieve files from " + directoryInfo.FullName);
                TraceLogger.WriteLine(ex.ToString());
                fileInfos = new FileInfo[] { };
                return false;
            }

            return true;
        }

        public static IEnumerable<string> Tail(this FileInfo file, int lines, string newline, System.Text.Encoding encoding)
        {
            file.AssertNotNull(nameof(file));
            newline.AssertNotNullOrEmpty(nameof(newline));

            // ToList reads the whole tail inside the wrapped call, so open and read errors become
            // IOException here and the file is closed before returning.
            return new Func<IEnumerable<string>>(() => GetTail(file.FullName, lines, newline, encoding).ToList())
                .ThrowOnError(ex => new IOException("Error getting tail for file " + file.Name, ex));
        }

        public static IEnumerable<string> Tail(this Stream stream, int lines, string newline, System.Text.Encoding encoding)
        {
            stream.AssertNotNull(nameof(stream));
            newline.AssertNotNullOrEmpty(nameof(newline));

            // Unlike the file overload this is lazy: nothing is read and no error appears until
            // enumeration, and reading moves the stream's position.
            return GetTail(stream, lines, newline, encoding);
        }

        /// <summary>
        /// Returns true if the file opens for read and write, truncating it to zero length when
        /// replaceFile is set. A missing file or missing folder is created, and the result reflects
        /// that creation; any other failure returns false.
        /// </summary>
        public static bool TryAccessFile(this FileInfo file, bool replaceFile = false)
        {
            try
            {
                using (var fs = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.Inheritable))
                {
                    if (replaceFile)
                    {
                        fs.SetLength(0L);
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                return TryCreateDirectory(file.DirectoryName) && TryCreateFile(file.FullName);
            }
            catch (FileNotFoundException)
            {
                return TryCreateFile(file.FullName);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool TryCreateDirectory(string directoryName)
        {
            try
            {
                Directory.CreateDirectory(directoryName);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool TryCreateFile(string fileName)
        {
            try
            {
                using (File.Create(fileName))
                {
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static void CheckFileAccessError(this FileInfo file)
        {
            var retryCountExceededErrormessage = "Exceeded the maximum number of retries to create application logger!";
            ((Action)(() =>
            {
                using (var fs = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fs.Close();
                }
            }))
            .ThrowOnError(ex => new IOException(retryCountExceededErrormessage + " Error creating file " + file.FullName + ": " + ex.Message, ex));
        }

        /// <summary>
        /// The file stays open until enumeration finishes or the enumerator is disposed.
        /// </summary>
        private static IEnumerable<string> GetTail(string filePath, int lines, string newline, System.Text.Encoding encoding)
        {
            using (var stream = File.OpenRead(filePath))
            {
                foreach (var text in GetTail(stream, lines, newline, encoding))
                {
                    yield return text;
                }
            }
        }

        /// <summary>
        /// Reads backwards one byte at a time, prepending each byte to a buffer until the decoded
        /// buffer begins with newline. The position just past that newline is recorded as a line
        /// start.
        /// </summary>
        private static IEnumerable<string> GetTail(Stream stream, int lines, string newline, System.Text.Encoding encoding)
        {
            if (!stream.CanSeek)
            {
                throw new InvalidOperationException("The provided stream must support seeking!");
            }

            var encodedNewlineLength = encoding.GetByteCount(newline);
            // One more boundary than lines is needed, because n+1 recorded starts delimit n lines.
            var lineCount = lines + 1;
            var linePositions = new List<Int64>();
            var buffer = new List<byte>();

            stream.Seek(0L, SeekOrigin.End);
            while (lineCount > 0 && stream.Position > 0)
            {
                stream.Seek(-1L, SeekOrigin.Current);
                buffer.Insert(0, (byte)stream.ReadByte());
                stream.Seek(-1L, SeekOrigin.Current);
                if (encoding.GetString(buffer.ToArray()).StartsWith(newline))
                {
                    // After the second seek, Position is at the newline's first byte, so adding
                    // its encoded length gives the start of the following line.
                    linePositions.Insert(0, stream.Position + encodedNewlineLength);
                    buffer.Clear();
                    --lineCount;
                }
            }

            // Reaching the start of the stream with bytes left over means the earliest line begins
            // at offset 0.
            if (buffer.Any())
            {
                linePositions.Insert(0, 0L);
            }

            for (var ii = 0; ii < (linePositions.Count - 1); ii++)
            {
                var buf = new byte[linePositions[ii + 1] - linePositions[ii] - encodedNewlineLength];
                stream.Position = linePositions[ii];
                stream.Read(buf, 0, buf.Length);
                yield return encoding.GetString(buf);
            }
        }

        private static void ClearExplicitAccess(System.Security.AccessControl.FileSystemSecurity security)
        {
            // Collects only explicit rules, because includeInherited is false, and removes each
            // from the given security object, which the caller still has to write back.
            foreach (System.Security.AccessControl.FileSystemAccessRule rule in security.GetAccessRules(true, false, typeof(System.Security.Principal.NTAccount)).OfType<System.Security.AccessControl.FileSystemAccessRule>())
            {
                security.RemoveAccessRule(rule);
            }
        }
    }
}
