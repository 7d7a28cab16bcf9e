/*
 * Round-trips plug-in folder settings through an XML file with ConfigurationSettingsManager. It
 * also feeds a Configuration XML string to ConfigurationStore to check how values are typed and
 * paths resolved. Each test instance gets its own temp folder, used as the plug-in folder and as
 * the path base. xUnit calls Dispose after each test, which deletes that folder.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Config;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Settings;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// The Guid in the name keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-settings-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void PluginFolderSettingsAreSavedAndRestored()
        {
            var settingsFile = Path.Combine(this.folder, "Settings.xml");
            var saved = new PluginFolderConfiguration();
            var folders = saved.Settings.Items.GetSetting("Folders");
            // A folder row holds the folder path and its Enabled flag as text.
            var row = new ConfigurationSetting("Folder");
            row.AddItem(new ConfigurationSetting("Plug-in Folder", this.folder));
            row.AddItem(new ConfigurationSetting("Enabled", "True"));
            folders.AddItem(row);
            // The saving manager writes every configuration it was given, here only the edited
            // one, to the file.
            new ConfigurationSettingsManager(new NamedTypeFactory(), new[] { saved }).SaveSettings(settingsFile);

            var restored = new PluginFolderConfiguration();
            // A fresh configuration does not list the test folder, so finding it later can only
            // come from the restore.
            Assert.DoesNotContain(this.folder, restored.PluginFolders);
            new ConfigurationSettingsManager(new NamedTypeFactory(), new[] { restored }).RestoreSettings(settingsFile);

            Assert.Contains(this.folder, restored.PluginFolders);
            // The stock folders are listed once, read-only, however often the settings are restored.
            var stock = restored.Settings.Items.GetSetting("Folders").Items
                .Where(f => f.Items.GetSetting("Plug-in Folder").Value == PluginPaths.RawPluginInstallPath).ToList();
            Assert.True(Assert.Single(stock).Readonly);
        }

        [Fact]
        public void ConfigurationXmlReachesTheStoreWithTypedValues()
        {
            const string Xml = "<Configuration Targets=\"Chip.Test\">" +
                               "<Setting Name=\"Address\" Value=\"0x10\" Type=\"int\" />" +
                               "<Setting Name=\"Channels\" Value=\"1, 2, 'h1F\" Type=\"int\" />" +
                               "<Setting Name=\"ImagePath\" Value=\"images/chip.bin\" />" +
                               "</Configuration>";
            var configuration = Xml.DeserializeFromXmlString<Config.Configuration>();
            var store = new ConfigurationStore();

            // The folder passed here is the base for relative paths in the settings.
            store.CheckPathsAndAddConfigs(new[] { configuration }, this.folder);

            var settings = store.Configurations.Single(c => c.Targets == "Chip.Test").Settings.ToDictionary(s => s.Name);
            // '0x10' is read as hexadecimal, giving 16.
            Assert.Equal(16, settings["Address"].GetValue<int>());
            // The entry 'h1F is read as hexadecimal 1F, giving 31, next to plain decimals 1 and 2,
            // and spaces after the commas are accepted.
            Assert.Equal(new[] { 1, 2, 31 }, settings["Channels"].GetValue<int[]>());
            // Only the file name of the relative path is kept, placed under FpgaImages in the
            // folder passed to CheckPathsAndAddConfigs.
            Assert.Equal(Path.Combine(this.folder, "FpgaImages\\", "chip.bin"), settings["ImagePath"].Value);
        }
    }
}
