/*
 * Runs UpdateDirector.exe from the test output folder as a child process, giving it a new
 * temporary working folder for each test. xUnit creates the class for each test and disposes it
 * afterwards, so each folder is deleted. The setup and follow-up programs are shell scripts that
 * leave marker files, so the tests work out what ran, with which arguments and exit code, from
 * those files and from the Update.log the director writes to the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace DortaTor.Zenrator.UpdateDirector.Tests
{
    /// <summary>
    /// Starts UpdateDirector.exe as its updater does, in a working folder of its own, with small
    /// shell scripts named *.exe as the setup and follow-up programs.
    /// </summary>
    public class UpdateDirectorTests : IDisposable
    {
        /// <summary>
        /// The GUID makes each test's folder unique, so marker files and Update.log never mix
        /// between tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ud-" + Guid.NewGuid().ToString("N"));

        public UpdateDirectorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Script(string name, string body)
        {
            var path = Path.Combine(folder, name);
            // The "#!/bin/sh" line lets the script run as a program despite its .exe name.
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            // Without the execute bit, starting the script would fail. The test waits for chmod so
            // the bit is set before the director runs.
            using (var chmod = Process.Start("/bin/chmod", "+x " + path))
            {
                chmod.WaitForExit();
            }
            return path;
        }

        private int Run(string arguments, out string output)
        {
            // The director is expected to sit next to the test assembly in its base directory.
            var director = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateDirector.exe");
            var startInfo = new ProcessStartInfo(director, arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Stdout is read to the end before waiting, so a full output pipe cannot block the
                // child while the test waits on it.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>The follow-up program is started and not waited on.</summary>
        private static bool AppearsSoon(string path)
        {
            // This checks up to 100 times at 100 ms, about 10 s in all, because the follow-up
            // program is started in the background.
            for (var i = 0; i < 100 && !File.Exists(path); i++)
            {
                Thread.Sleep(100);
            }
            return File.Exists(path);
        }

        [Fact]
        public void SuccessfulSetupIsDeletedThenOnSuccessProgramRuns()
        {
            // The setup script records its first argument, so the test can check how /setupArgs
            // was passed on.
            var setup = Script("setup.exe", "echo \"$1\" > setup-args.txt");
            Script("restart.exe", "touch restarted.txt");
            Script("failed.exe", "touch failed.txt");
            // An existing log line shows that the director appends to Update.log rather than
            // replacing it.
            File.WriteAllText(Path.Combine(folder, "Update.log"), "earlier run\r\n");

            var exitCode = Run("/setupExe=\"setup.exe\" /deleteSetupExe /runExeOnSuccess=\"restart.exe\" /runExeOnError=\"failed.exe\" /setupArgs=\"/D=/opt/app\"", out _);

            Assert.Equal(0, exitCode);
            Assert.True(AppearsSoon(Path.Combine(folder, "restarted.txt")));
            // The quoted "/D=/opt/app" reaches setup as a single argument with its quotes removed.
            Assert.Equal("/D=/opt/app", File.ReadAllText(Path.Combine(folder, "setup-args.txt")).Trim());
            // /deleteSetupExe removed setup.exe after it exited with 0.
            Assert.False(File.Exists(setup));
            Assert.False(File.Exists(Path.Combine(folder, "failed.txt")));
            var log = File.ReadAllText(Path.Combine(folder, "Update.log"));
            Assert.StartsWith("earlier run\r\n", log);
            Assert.Contains("> Process has exited code = 0\r\n", log);
        }

        [Fact]
        public void SetupArgumentsKeepTheirQuotesAndTrailingEqualsSign()
        {
            // The script writes the second and third arguments, with /S as the first.
            Script("setup.exe", "echo \"$2|$3\" > setup-args.txt");
            Script("restart.exe", "touch restarted.txt");

            // The setup arguments are /S /D="/opt/a b" /LOG=. The inner quotes keep "/opt/a b" as
            // a single argument despite its space, and /LOG= keeps its trailing equals sign.
            Run("/setupExe=setup.exe /runExeOnSuccess=restart.exe /setupArgs=\"/S /D=\\\"/opt/a b\\\" /LOG=\"", out _);

            Assert.True(AppearsSoon(Path.Combine(folder, "restarted.txt")));
            Assert.Equal("/D=/opt/a b|/LOG=", File.ReadAllText(Path.Combine(folder, "setup-args.txt")).Trim());
        }

        [Fact]
        public void FailedSetupIsKeptAndOnErrorProgramRuns()
        {
            // Exit code 3 marks the setup as failed.
            var setup = Script("setup.exe", "exit 3");
            Script("restart.exe", "touch restarted.txt");
            Script("failed.exe", "touch failed.txt");

            Run("/setupExe=setup.exe /deleteSetupExe /runExeOnSuccess=restart.exe /runExeOnError=failed.exe", out _);

            Assert.True(AppearsSoon(Path.Combine(folder, "failed.txt")));
            // The setup is kept after the failure even though /deleteSetupExe was given.
            Assert.True(File.Exists(setup));
            Assert.False(File.Exists(Path.Combine(folder, "restarted.txt")));
            Assert.Contains("Process has exited code = 3", File.ReadAllText(Path.Combine(folder, "Update.log")));
        }

        [Theory]
        [InlineData("/setupArgs=x", "Error: Missing required argument /setupExe")]
        [InlineData("/setupExe=absent.exe", "Error: File specified for /setupExe (absent.exe) does not exist")]
        [InlineData("/setupExe=notes.txt", "Error: File specified for /setupExe (notes.txt) is not an EXE")]
        [InlineData("/setupExe=setup.exe /restart", "Error: Invalid argument /restart")]
        public void BadArgumentsGiveTheSyntaxAndLaunchNothing(string arguments, string error)
        {
            // setup.exe exists, so the cases that name it get past the existence check and fail
            // only on their own error.
            Script("setup.exe", "touch setup-ran.txt");
            // notes.txt exists, so its case gets past the existence check to the not-an-EXE check.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a program");

            var exitCode = Run(arguments, out var output);

            // Each bad case ends with exit code 1 and writes the syntax text both to stdout and to
            // the log.
            Assert.Equal(1, exitCode);
            Assert.Contains(error, output);
            Assert.Contains("Syntax: UpdateDirector", output);
            Assert.Contains("Syntax: UpdateDirector", File.ReadAllText(Path.Combine(folder, "Update.log")));
            // No marker file shows that setup never started.
            Assert.False(File.Exists(Path.Combine(folder, "setup-ran.txt")));
        }
    }
}
