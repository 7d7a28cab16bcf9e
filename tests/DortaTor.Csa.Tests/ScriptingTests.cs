/*
 * Runs scripts end to end through a ScriptManager configured with one enabled shell engine, in a
 * fresh temporary folder that the constructor sets as EXEDIR and Dispose deletes. The tests cover
 * opening, running and saving a script file, refusing a second run while one is active, and
 * aborting the active run. They also cover keeping a node's log writer working after its log is
 * cleared, saving through SaveScriptTransaction in a chosen encoding or into a missing folder, and
 * refusing to run without a configured engine. LoggingTests checks that a TraceLogger line reaches
 * both a snapshot file and Trace.log in the application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Settings;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ScriptingTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-scripts-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly ScriptManager manager;

        public ScriptingTests()
        {
            // The program sets EXEDIR when it starts; engines run in that folder.
            Environment.SetEnvironmentVariable("EXEDIR", this.folder);

            // A script engine row as the user adds it in the scripting settings: the shell of this machine.
            var configuration = new ScriptingConfiguration();
            var engine = new ConfigurationSetting("Script Engine");
            engine.AddItem(new ConfigurationSetting("Path", "/bin/sh"));
            engine.AddItem(new ConfigurationSetting("ID", "Shell"));
            engine.AddItem(new ConfigurationSetting("Language", "None"));
            engine.AddItem(new ConfigurationSetting("Extensions", "*.sh"));
            engine.AddItem(new ConfigurationSetting("Enabled", "True"));
            configuration.Settings.Items.GetSetting("Script Engines").AddItem(engine);

            this.manager = new ScriptManager(configuration, new ScriptRunnerExtensionPoint(new NamedTypeFactory(), Enumerable.Empty<IScriptRunner>()));
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ManagerOpensRunsAndSavesAScriptThroughItsConfiguredEngine()
        {
            Assert.Contains("Shell", this.manager.ListScriptTypeIds("None"));
            var file = Path.Combine(this.folder, "hello.sh");
            // The script prints ACEEXEDIR, which must match the folder set as EXEDIR, and exits
            // with 3 so the exit code returned by Execute can be checked.
            File.WriteAllText(file, "echo hello from $ACEEXEDIR\nexit 3\n");

            var node = this.manager.AddScript(new Uri(file), "Shell");
            // Adding a script puts its node first in RecentScripts.
            Assert.Same(node, this.manager.RecentScripts.First());

            var output = new StringWriter();
            // Execute returns the script's exit code and sends its output to the given writer.
            Assert.Equal(3, node.ScriptRunner.Execute(node, output));
            Assert.Contains("hello from " + this.folder, output.ToString());
            Assert.Equal(ScriptRunnerStatus.Complete, node.ScriptRunner.Status);

            // Saving under a new name keeps the first file open too.
            var copy = Path.Combine(this.folder, "copy.sh");
            Assert.True(this.manager.SaveScript(node, new Uri(copy)));
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(copy));
            // Both names are listed, so the original node stays open next to the copy; the names
            // are sorted because the order of Scripts is not part of the check.
            Assert.Equal(new[] { "copy.sh", "hello.sh" }, this.manager.Scripts.Select(s => s.Name).OrderBy(n => n));

            // Adding a file that does not exist throws instead of opening an empty script.
            Assert.Throws<InvalidOperationException>(() => this.manager.AddScript(new Uri(Path.Combine(this.folder, "missing.sh")), "Shell"));
        }

        [Fact]
        public void RunningScriptRefusesASecondRunAndIsAborted()
        {
            var runner = this.manager.Create("Shell", "None");
            // The script creates the started file in the working folder and then replaces the
            // shell with a long sleep, so the runner stays busy until aborted. The file signals
            // that the process has really started.
            var first = Task.Run(() => runner.Execute("echo > started\nexec sleep 20"));
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(this.folder, "started")), 10000));

            Assert.Equal(ScriptRunnerStatus.Running, runner.Status);
            // A second Execute on the same runner throws InvalidOperationException while the first
            // run is still going.
            Assert.Throws<InvalidOperationException>(() => runner.Execute("echo second"));

            // The first Abort is given time to find the started process.
            Assert.False(first.Wait(500));
            // Abort ends the sleeping process, after which the first task finishes and the status
            // reads Aborted.
            runner.Abort();
            Assert.True(first.Wait(10000));
            Assert.Equal(ScriptRunnerStatus.Aborted, runner.Status);
        }

        [Fact]
        public void ClearingTheLogKeepsTheRunningScriptLogging()
        {
            // Creates an unsaved script node from a name, its text, an engine id and a language,
            // with no file behind it.
            var node = this.manager.AddScript("New", "echo", "Shell", "None");
            var writer = node.GetLogWriter();
            writer.WriteLine("before");
            var added = new List<string>();
            node.LogObserver.LogEntryAdded += (s, e) => added.Add(e.Data);

            // Clear empties the observer's log but leaves the writer taken before it connected, so
            // the line written afterwards still reaches LogEntryAdded and the stored lines.
            node.LogObserver.Clear();
            writer.WriteLine("after");

            Assert.Equal(new[] { "after" }, added);
            // Empty lines are filtered out before comparing; the line written before Clear is gone
            // and only the later one remains.
            Assert.Equal(new[] { "after" }, node.LogObserver.GetLines(10).Where(l => l.Length > 0));
        }

        [Fact]
        public void SaveTransactionWritesTheScriptInTheChosenEncoding()
        {
            var node = this.manager.AddScript("New", "echo hello", "Shell", "None");
            var file = Path.Combine(this.folder, "saved.sh");
            // The encoding is chosen by name; Unicode here is UTF-16 little endian, whose byte
            // order mark FF FE the file must start with.
            var save = new SaveScriptTransaction(this.manager) { Context = node, FilePath = file, Encoding = "Unicode" };

            Assert.True(save.TryInvoke());

            Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(file).Take(2));
            // The saved text gains a trailing line break, and ReadAllText picks the encoding up
            // from the byte order mark.
            Assert.Equal("echo hello" + Environment.NewLine, File.ReadAllText(file));
        }

        [Fact]
        public void SaveTransactionIntoAMissingFolderFails()
        {
            var node = this.manager.AddScript("New", "echo hello", "Shell", "None");
            var save = new SaveScriptTransaction(this.manager) { Context = node, FilePath = Path.Combine(this.folder, "missing", "saved.sh") };

            // The missing folder makes TryInvoke return false instead of throwing.
            Assert.False(save.TryInvoke());
        }

        [Fact]
        public void RunnerWithoutAConfiguredEngineRefusesToRun()
        {
            // No engine has the id Unknown, yet Create still returns a runner; the failure only
            // appears when Execute is called.
            var runner = this.manager.Create("Unknown", null);

            Assert.Throws<InvalidOperationException>(() => runner.Execute("echo never"));
        }
    }

    public sealed class LoggingTests
    {
        [Fact]
        public void TraceLoggerWritesTraceLogUnderTheAppDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "csa-log-" + Guid.NewGuid().ToString("N"));
            TraceLogger.Initialize();
            var marker = Guid.NewGuid().ToString("N");

            TraceLogger.WriteLine("Logged {0}", marker);

            // SnapShotToFile writes Trace.log into the given folder, which did not exist
            // beforehand, and returns that file's path; the finally block removes the folder
            // again.
            var snapshot = TraceLogger.SnapShotToFile(folder);
            try
            {
                Assert.Equal("Trace.log", Path.GetFileName(snapshot));
                Assert.Contains("Logged " + marker, File.ReadAllText(snapshot));
                // The live Trace.log under the application data folder still holds the marker
                // after the snapshot is taken.
                Assert.Contains(marker, File.ReadAllText(Path.Combine(ApplicationDataPathSettings.AppDataFolder, "Trace.log")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
