using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace DortaTor.Zenrator.App.ProcessMonitor
{
    public static class Monitor
    {
        /// <summary>
        /// Runs a process if the mutex can be acquired.
        /// Waits for the process to exit.
        /// </summary>
        /// <param name="mutexName">Mutex to acquire.</param>
        /// <param name="timeoutMillis">Timeout for attempting to acquire mutex, in milliseconds.</param>
        /// <param name="processPath">Path to executable to spawn.</param>
        /// <param name="args">String of arguments for the process to spawn.</param>
        public static void Run(string mutexName, int timeoutMillis, string processPath, string[] args)
        {
            // The lock is not owned at creation, so only a successful wait below grants it. Other
            // launchers using the same name see this mutex.
            using (var mutex = new Mutex(false, mutexName))
            {
                bool gotMutex = false;

                try
                {
                    // Returns false if the wait times out. -1 waits indefinitely.
                    gotMutex = mutex.WaitOne(timeoutMillis);
                }
                catch (AbandonedMutexException)
                {
                    // this just means the other process was killed,
                    // and now we can continue...
                    gotMutex = true;
                }

                if (!gotMutex)
                {
                    throw new MutexAcquiredException("Mutex not acquired");
                }

                try
                {
                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = processPath;
                        // Null means no arguments beyond the path, so Arguments stays empty. An
                        // argument with a space, tab or quote is quoted, so the child gets it whole.
                        if (args != null)
                        {
                            process.StartInfo.Arguments = string.Join(" ", args.Select(a => a.Length > 0 && a.IndexOfAny(new[] { ' ', '\t', '"' }) < 0 ? a
                                : "\"" + Regex.Replace(Regex.Replace(a, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\""));
                        }

                        process.Start();
                        // The mutex stays held for the whole life of the child. Another launcher with
                        // the same name waits or fails until this child exits.
                        process.WaitForExit();
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
