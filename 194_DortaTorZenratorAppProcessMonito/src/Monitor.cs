using System;
using System.Diagnostics;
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
                        // Null means no arguments beyond the path, so Arguments stays empty.
                        if (args != null)
                        {
                            process.StartInfo.Arguments = string.Join(" ", args);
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
