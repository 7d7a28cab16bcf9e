/*
 * Starts and stops a real local process through the server manager. It uses a uniquely named copy
 * of sleep in a temporary folder and polls IsRunning after each call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace DortaTor.EvalClient.Tests
{
    public class LocalServerManagerTests
    {
        [Fact]
        public void LocalServerManagerStartsAndStopsTheServerOnThisMachine()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var name = "srv" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(dir);
            // The server is a program of its own name (Mono names a script's process after its
            // interpreter): a copy of sleep.
            File.Copy("/bin/sleep", Path.Combine(dir, name));
            // A "localhost" host with no credentials gives the local manager.
            var manager = ServerManager.CreateServerManager("localhost", null, null, dir, name);
            try
            {
                Assert.IsType<LocalServerManager>(manager);
                Assert.False(manager.IsRunning);

                // The argument goes to the program, so the sleep copy stays alive for 60 seconds
                // unless stopped.
                manager.Start("60");
                Assert.True(WaitFor(() => manager.IsRunning));

                manager.Stop();
                Assert.True(WaitFor(() => !manager.IsRunning));
            }
            finally
            {
                // Runs even when an assertion fails, so the process does not outlive the test.
                manager.Stop();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Polls every 50 ms for up to 5 seconds; the final check means a condition that turns true
        /// at the deadline still passes.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var wait = Stopwatch.StartNew();
            while (!condition() && wait.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
            }

            return condition();
        }
    }
}
