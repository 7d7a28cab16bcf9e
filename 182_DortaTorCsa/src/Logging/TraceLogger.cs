using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// Application-wide trace logger: Trace output is routed through an NLog listener into a single
    /// rolling file target.
    /// </summary>
    public class TraceLogger
    {
        static readonly UniqueNamer Namer = new UniqueNamer();
        private static bool isInitialized = false;
        private const int ErrorLogsToKeep = 10;

        /// <summary>
        /// Repeat calls are ignored once the first call has completed; nothing here guards
        /// concurrent first calls.
        /// </summary>
        public static void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            CreateNlogLogger();

            isInitialized = true;
        }
        
        public static void ShowLog(string application = "notepad.exe")
        {
            Process.Start(application, GetNLogFileTargetPath());
        }

        public static void WriteLine(string format, params object[] args)
        {
            // null strings are OK if there aren't any arguments, for compatibility with 
            // Trace.WriteLine.
            WriteLine(string.IsNullOrEmpty(format) ? string.Empty : string.Format(format, args));
        }
        
        public static void WriteLine(string message)
        {
            ExceptionExtensions.TryExecute(() => Trace.WriteLine(message));
        }

        /// <summary>
        /// Keeps at most ErrorLogsToKeep (10) error snapshots: name.error.ext, then
        /// name.error_1.ext through name.error_9.ext.
        /// </summary>
        public static void SnapshotToErrorLog()
        {
            var str = GetNLogFileTargetPath();
            var dir = ApplicationDataPathSettings.ErrorLogFolder;
            var name = $"{Path.GetFileNameWithoutExtension(str)}.error"; // trimmed of the extension mainly.  
            var ext = Path.GetExtension(str); // should be .txt, probably. 

            // define our archive file list
            var archives =
                Enumerable.Range(0, ErrorLogsToKeep)
                    .Select(i => i == 0 ? string.Empty : $"_{i}")
                    .Select(suffix => Path.Combine(dir, $"{name}{suffix}{ext}"))
                    .ToArray();

            // step 1, delete any archive log files that are not on the list of current archives
            //   this is a bunch of garbage from the previous implementation..
            var pattern = new Regex($@"({name}_)\d+{ext}"); // search with various indexes..
            foreach (var f in Directory.GetFiles(dir) // broad filter first..
                .Where(f => pattern.IsMatch(Path.GetFileName(f)))
                .Where(f => !archives.Contains(f, StringComparer.OrdinalIgnoreCase)))
            {
                // but still catch off chance exceptions
                try
                {
                    File.Delete(f);
                }
                catch (IOException ex)
                {
                    WriteLine($"Error deleting old error file \"{f}\":\r\n{ex}");
                }
            }

            // step 2: archive the archives (by shuffling them all up one index), as long as they are not the last one in the file list    
            foreach (var from in Enumerable.Reverse(archives).Skip(1))
            {
                var to = archives.SkipWhile(a => a != from).Skip(1).FirstOrDefault();

                // remove the archived file, if it exists (if this is the last file in the list, this is mostly our goal)
                if (to != null && File.Exists(to))
                {
                    File.Delete(to);
                }

                // copy the current to the archive 
                if (to != null && File.Exists(from))
                {
                    File.Move(from, to);
                }
            }

            // step 3: copy the current (from NLog programming) to archive[0];  
            Trace.Flush();
            // archives[0] is always free here, because step 2 has already moved it to _1.
            File.Copy(str, archives.First());
        }

        /// <summary>
        /// The target is deleted beforehand and then overwritten, so the copy always replaces any
        /// earlier snapshot with the same name.
        /// </summary>
        public static string SnapShotToFile(string outputDir, string fileName = "")
        {
            var str = GetNLogFileTargetPath();

            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = Path.GetFileName(str);
            }

            var outputFile = Path.Combine(outputDir, fileName);

            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            /* purge any older versions */
            if (File.Exists(outputFile))
            {
                File.Delete(outputFile);
            }

            Trace.Flush();
            File.Copy(str, outputFile, true);

            return outputFile;
        }

        /// <summary>
        /// Uses the first FileTarget in the current NLog configuration and throws if its rendered
        /// path is empty or does not exist.
        /// </summary>
        private static string GetNLogFileTargetPath()
        {
            var fileTarget = LogManager.Configuration.AllTargets.OfType<FileTarget>().FirstOrDefault();
            var path = fileTarget.FileName.Render(new LogEventInfo());

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new InvalidOperationException("Could not take a snapshot of the TraceFile, filepath not found for TimeStampTextWriterTraceListener!");
            }

            return path;
        }

        private static void CreateNlogLogger()
        {
            int tryCount = 1;
            bool isFileAccessible = false;
            string relativeFilePath = ConfigurationManager.AppSettings.Get("ApplicationTraceLogFilename").SafeCast("Trace.log");
            string path = Path.Combine(ApplicationDataPathSettings.AppDataFolder, relativeFilePath);
            FileInfo file = new FileInfo(path);
            string directory = Path.GetDirectoryName(path);
            string filename = Path.GetFileNameWithoutExtension(path);

            // Tries up to 15 names, each a fresh one from Namer, until the file can be opened;
            // from then on CheckFileAccessError is called on every failed try.
            while (!isFileAccessible)
            {
                filename = Namer.CheckAndRename(filename);
                path = Path.Combine(directory, $"{filename}{Path.GetExtension(path)}");
                file = new FileInfo(path);

                isFileAccessible = file.TryAccessFile(true) ? true : false;

                if (++tryCount > 15)
                {
                    file.CheckFileAccessError();
                }
            }


            var traceInterceptor = new NLogTraceListener
            {
                DefaultLogLevel = LogLevel.Trace
            };
            Trace.Listeners.Add(traceInterceptor);

            var config = new LoggingConfiguration();
            // 15 MiB = 15 * 1024 * 1024 = 15,728,640 bytes; above this size the file rolls into
            // Archives as {filename}.00.txt, .01.txt and so on, keeping 10.
            const long fifteenMiB = 15L * 1024 * 1024;

            var fileTarget = new FileTarget
            {
                ArchiveAboveSize = fifteenMiB,
                ArchiveFileName = $"{directory}/Archives/{filename}" + ".{##}.txt",
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                Layout = @"${date:format=HH\:mm\:ss} ${message}",
                AutoFlush = true,
                DeleteOldFileOnStartup = true,
                EnableFileDelete = false,
                FileName = file.FullName,
                KeepFileOpen = true,
                MaxArchiveFiles = ErrorLogsToKeep
            };

            var rule = new LoggingRule("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule);

            LogManager.Configuration = config;
        }
    }
}
