using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// Log path is resolved once, on first use of the class, and resolving it rotates any existing
    /// files, so rotation happens once per process.
    /// </summary>
    public static class DeveloperLog
    {
        private const string LogPathAppSettingName = "DeveloperLogFilePath";
        private static readonly Encoding LogFileEncoding = Encoding.Default;
        private static readonly object LockObj = new object();

        public static string LogPath { get; } = GetLogPath();
        public static event EventHandler<EventArgs<string>> LogEntryAdded;

        public static void Write(string msg) => TraceLogger.WriteLine(msg);

        public static void Write(string msg, Exception ex)
        {
            TraceLogger.WriteLine($"{msg}{Environment.NewLine}{ex}");
        }

        /// <summary>
        /// this is not the most efficient way to get a number of lines from the end of a file,
        /// but it has the virtue of being easy to understand, and should work in all cases.
        /// Performance worries follow the normal rules of preoptimization. We don't want to assume
        /// that this method will not be called during a steady stream of other reads or writes.
        /// it is likely that it will.
        /// </summary>
        public static IEnumerable<string> GetLines(int lines)
        {
            // Holding LockObj while reading keeps the tail read from overlapping other callers of
            // GetLines.
            lock (LockObj)
            {
                try
                {
                    // A missing file or any read failure yields an empty sequence rather than an
                    // exception.
                    return File.Exists(LogPath) ? new FileInfo(LogPath).Tail(lines, Environment.NewLine, LogFileEncoding) : Enumerable.Empty<string>();
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine($"Exception occurred getting lines from developer log file: {ex}");
                    return Enumerable.Empty<string>();
                }
            }
        }

        /// <summary>
        /// Rotation runs highest index first so no file is overwritten before it has moved:
        /// Developer_8 becomes Developer_9, and so on down, then Developer becomes Developer_1.
        /// </summary>
        private static string GetLogPath()
        {
            string path = ConfigurationManager.AppSettings[LogPathAppSettingName];
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(ApplicationDataPathSettings.AppDataFolder, "Developer.log");
            }

            // strip the extension
            string fileExtension = Path.GetExtension(path);
            string filename = path.Substring(0, path.Length - fileExtension.Length);

            // Range(0, 9) reversed gives 8 down to 0; index 0 is the unsuffixed current file, so
            // up to nine numbered archives (_1 to _9) survive.
            int[] fileNumbers = Enumerable.Range(0, 9).Reverse().ToArray();
            foreach (int indexOf in fileNumbers)
            {
                // append the suffix to the end of the filename
                string indexSuffix = indexOf == 0 ? string.Empty : $"_{indexOf}";
                string currentFile = filename + indexSuffix + fileExtension;
                string archiveFile = $"{filename}_{indexOf + 1}{fileExtension}";
                try
                {
                    MoveFile(currentFile, archiveFile);
                }
                catch (IOException ex)
                {
                    // A failed move is logged and rotation continues with the next index.
                    TraceLogger.WriteLine($"{ex}");
                }
            }

            return path;
        }

        /// <summary>
        /// An existing archive at the destination is deleted first because File.Move fails if the
        /// target exists.
        /// </summary>
        private static void MoveFile(string path, string archivePath)
        {
            ExceptionExtensions.ThrowOnError<IOException>(() =>
            {
                if (File.Exists(path))
                {
                    if (File.Exists(archivePath))
                    {
                        File.Delete(archivePath);
                    }

                    File.Move(path, archivePath);
                }
            },
            ex => new IOException($"Error archiving {path} to {archivePath}", ex));
        }
    }
}
