/*
 * Runs Unix commands and a missing executable through MonitoredProcess and ExternalProcess,
 * checking the ExternalProcessResult each passes to its finish action. Run bridges that callback
 * to a TaskCompletionSource, so a test can wait on it with a timeout. Each instance's marker file
 * is deleted in Dispose.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DortaTor.Csa.ExternalProcesses;
using Xunit;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// Mutex-guarded launches through ProcessMonitor.exe (part 194), which the test project copies beside DortaTor.Csa.dll
    /// as the installer puts it in the program folder.
    /// </summary>
    public sealed class ExternalProcessTests : IDisposable
    {
        private readonly string marker = Path.Combine(Path.GetTempPath(), "csa-monitored-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, which matters for the tests that
            // never create the marker.
            File.Delete(this.marker);
        }

        private static ExternalProcessResult Run(string exePath, string arguments, bool cancel = false)
        {
            var finished = new TaskCompletionSource<ExternalProcessResult>();
            // A fresh name per run keeps launches from sharing one.
            using (var process = new MonitoredProcess(new ExternalProcessFactory(), "csa-test-" + Guid.NewGuid().ToString("N"), 5000))
            {
                // TrySetResult tolerates a second call instead of throwing.
                process.StartNew(result => finished.TrySetResult(result), exePath, arguments);
                if (cancel)
                {
                    // Cancel comes right after the start, while sleep is still running.
                    process.Cancel();
                }

                Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(30)), "The finish action was not called.");
                return finished.Task.Result;
            }
        }

        [Fact]
        public void MonitorRunsTheTargetAndReportsSuccess()
        {
            Assert.Equal(ExternalProcessResult.OK, Run("/usr/bin/touch", this.marker));
            Assert.True(File.Exists(this.marker));
        }

        [Fact]
        public void TargetThatCannotStartIsReportedAsError()
        {
            // The path does not exist, so the target cannot start.
            Assert.Equal(ExternalProcessResult.OtherError, Run(this.marker + ".exe", null));
        }

        [Fact]
        public void CancelledLaunchIsReportedAsCancelled()
        {
            Assert.Equal(ExternalProcessResult.Cancelled, Run("/bin/sleep", "2", true));
        }

        [Fact]
        public void ARestartedProcessFinishesWhenTheNewRunEnds()
        {
            var second = new TaskCompletionSource<ExternalProcessResult>();
            using (var process = new ExternalProcess())
            {
                // The first run ends after 0.3 s, and its finish action does nothing.
                process.StartNew(result => { }, "/bin/sleep", "0.3");
                process.StartNew(result => second.TrySetResult(result), "/bin/sleep", "2");

                // At one second only the first run has ended, so the second action must still be
                // pending; it fires when the 2 s sleep ends.
                Assert.False(second.Task.Wait(TimeSpan.FromSeconds(1)), "The first run's exit finished the second.");
                Assert.True(second.Task.Wait(TimeSpan.FromSeconds(30)), "The finish action was not called.");
            }
        }
    }
}
