/*
 * Tests ProcessMonitor's command line by calling its Main in this process. RunMain captures
 * Console.Out in a StringWriter and returns the trimmed output. The arguments are a mutex name, a
 * timeout in milliseconds, a program path and that program's arguments. The output is one status
 * line: either Success or "Error [Kind]: message". Most tests put a fresh GUID in the mutex name
 * so that no two runs share a mutex.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace DortaTor.Zenrator.App.ProcessMonitor.Tests
{
    /// <summary>
    /// Runs ProcessMonitor's own Main, as the command line does, and reads the line it prints.
    /// </summary>
    public class ProgramTests
    {
        private static string RunMain(params string[] args)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                // EntryPoint finds Main without naming the program's class, and the object array
                // passes args as Main's single string[] parameter.
                typeof(Monitor).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Console.Out is restored in finally, so a Main that throws does not leave later
                // tests writing into this StringWriter.
                Console.SetOut(previous);
            }
            return output.ToString().Trim();
        }

        /// <summary>
        /// Returns a unique temp path without creating anything there; the tests use it as a marker
        /// that only the started program creates.
        /// </summary>
        private static string TempFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));
            return path;
        }

        [Fact]
        public void RunsTheProgramWithItsArgumentsAndPrintsSuccess()
        {
            var marker = TempFile();
            try
            {
                // /bin/touch creates the marker only if it was started with that argument, so the
                // file proves both the start and the argument passing.
                var result = RunMain("PmTestFree-" + Guid.NewGuid().ToString("N"), "5000", "/bin/touch", marker);

                Assert.Equal("Success", result);
                Assert.True(File.Exists(marker));
            }
            finally
            {
                File.Delete(marker);
            }
        }

        [Fact]
        public void PathWithASpaceReachesTheProgramAsOneArgument()
        {
            // The folder name ends in " dir", so the marker path contains a space that must not
            // split it into two arguments.
            var folder = TempFile() + " dir";
            var marker = Path.Combine(folder, "marker");
            Directory.CreateDirectory(folder);
            try
            {
                var result = RunMain("PmTestSpace-" + Guid.NewGuid().ToString("N"), "5000", "/bin/touch", marker);

                Assert.Equal("Success", result);
                Assert.True(File.Exists(marker));
            }
            finally
            {
                Directory.Delete(folder, true);
                // Removing the 4-character " dir" suffix gives back TempFile's original path.
                File.Delete(folder.Substring(0, folder.Length - 4));
            }
        }

        [Fact]
        public void HeldMutexPrintsMutexErrorAndDoesNotStartTheProgram()
        {
            var mutexName = "PmTestHeld-" + Guid.NewGuid().ToString("N");
            var marker = TempFile();
            using (var held = new ManualResetEvent(false))
            using (var release = new ManualResetEvent(false))
            {
                // Another launcher holds the mutex on its own thread, as the monitored program's
                // launcher does while that program runs.
                var holder = new Thread(() =>
                {
                    // The name matches the one given to RunMain, so both refer to the same named
                    // mutex.
                    using (var mutex = new Mutex(false, mutexName))
                    {
                        mutex.WaitOne();
                        // The event is set only after the holder owns the mutex, so RunMain never
                        // starts while the mutex is still free.
                        held.Set();
                        release.WaitOne();
                        mutex.ReleaseMutex();
                    }
                });
                holder.Start();
                held.WaitOne();
                try
                {
                    // With a 100 ms timeout, the wait for the held mutex gives up quickly.
                    var result = RunMain(mutexName, "100", "/bin/touch", marker);

                    Assert.Equal("Error [MutexError]: Mutex not acquired", result);
                    Assert.False(File.Exists(marker));
                }
                finally
                {
                    // The holder waits for this event before releasing the mutex; without it, Join
                    // would block forever.
                    release.Set();
                    holder.Join();
                    File.Delete(marker);
                }
            }
        }

        /// <summary>
        /// The first case has two arguments, one short of the three required. The second passes the
        /// count check but fails on the non-integer timeout.
        /// </summary>
        [Theory]
        [InlineData(new[] { "AppMutex", "5000" }, "Error [BadArgs]: Expected MUTEX_NAME TIMEOUT PROCESS_NAME [ARGS], got AppMutex 5000")]
        [InlineData(new[] { "AppMutex", "soon", "/bin/true" }, "Error [BadArgs]: Expected integer timeout, got soon")]
        public void BadArgumentsPrintBadArgs(string[] args, string expected)
        {
            Assert.Equal(expected, RunMain(args));
        }

        [Fact]
        public void ProgramThatCannotStartPrintsUnknownError()
        {
            // The mutex is free, so the only failure left is starting a program at a path that
            // does not exist.
            var result = RunMain("PmTestMissing-" + Guid.NewGuid().ToString("N"), "100", "/nonexistent/program");

            // Only the prefix is checked; the rest of the message is left open.
            Assert.StartsWith("Error [Unknown]: ", result);
        }
    }
}
