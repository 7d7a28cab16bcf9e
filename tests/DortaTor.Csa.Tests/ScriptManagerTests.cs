/*
 * Builds a ScriptManager from a scripting configuration with two engine rows, an enabled shell
 * engine and a disabled Tcl engine, over an empty runner extension point. It also writes a
 * one-line shell script in a fresh temporary folder, which Dispose deletes with its contents. The
 * tests check three cases: a language served only by a disabled engine gives a runner with no
 * language, a script saved without being read keeps its file text, and a failed save under a new
 * path leaves the script's name and the open-script list unchanged.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Settings;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ScriptManagerTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-manager-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly ScriptManager manager;
        private readonly string file;

        public ScriptManagerTests()
        {
            // The shell engine as the user adds it, and a Tcl engine that the user has switched off.
            var configuration = new ScriptingConfiguration();
            var engines = configuration.Settings.Items.GetSetting("Script Engines");
            // Each row gives Path, ID, Language, Extensions and Enabled in that order, and the
            // last value switches the engine on or off.
            foreach (var row in new[] { new[] { "/bin/sh", "Shell", "None", "*.sh", "True" }, new[] { "/usr/bin/tclsh", "Tcl", "Tcl", "*.tcl", "False" } })
            {
                var engine = new ConfigurationSetting("Script Engine");
                engine.AddItem(new ConfigurationSetting("Path", row[0]));
                engine.AddItem(new ConfigurationSetting("ID", row[1]));
                engine.AddItem(new ConfigurationSetting("Language", row[2]));
                engine.AddItem(new ConfigurationSetting("Extensions", row[3]));
                engine.AddItem(new ConfigurationSetting("Enabled", row[4]));
                engines.AddItem(engine);
            }

            this.manager = new ScriptManager(configuration, new ScriptRunnerExtensionPoint(new NamedTypeFactory(), Enumerable.Empty<IScriptRunner>()));
            this.file = Path.Combine(this.folder, "hello.sh");
            File.WriteAllText(this.file, "echo hello\n");
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void LanguageWithoutAnEnabledEngineGivesARunnerThatIsNotFound()
        {
            var runner = this.manager.Create(null, "Tcl");

            // Create still returns a runner object; its empty ScriptLanguage is what shows that no
            // enabled engine matched the language.
            Assert.True(string.IsNullOrEmpty(runner.ScriptLanguage));
        }

        [Fact]
        public void SavingAnUnreadScriptToItsOwnPathKeepsItsText()
        {
            var node = this.manager.AddScript(new Uri(this.file), "Shell");

            // The node was added from the file but its text was never loaded, and saving it to its
            // own path must not overwrite the file with empty text.
            Assert.True(this.manager.SaveScript(node));
            Assert.Equal("echo hello\n", File.ReadAllText(this.file));
        }

        [Fact]
        public void FailedSaveUnderANewPathLeavesTheScriptAsItWas()
        {
            var node = this.manager.AddScript(new Uri(this.file), "Shell");

            // The target subfolder does not exist, so the save fails and SaveScript reports it by
            // returning false rather than throwing.
            Assert.False(this.manager.SaveScript(node, new Uri(Path.Combine(this.folder, "missing", "copy.sh"))));
            Assert.Equal("hello.sh", node.Name);
            // Scripts still holds only the original node, so no entry was added for the failed
            // target path.
            Assert.Same(node, this.manager.Scripts.Single());
        }
    }
}
