/*
 * Exposes an importer's path, file name and format as string properties stored in a named
 * ConfigurationSettings collection. The constructor creates the collection under SettingsName,
 * subscribes to its update event, then binds each property to its setting, adding an empty-valued
 * entry for any that is missing. Every update rebinds the same way, and subclasses add their own
 * settings through DoConfigureSettings, which runs after the base bindings.
 */
using System;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.Importers
{
    public class FileImporterSettings : IFileImporterSettings
    {
        private ConfigurationSetting path;
        private ConfigurationSetting fileName;
        private ConfigurationSetting format;

        public FileImporterSettings()
        {
            // SettingsName is virtual and read here, so a subclass override picks the collection
            // name before the subclass constructor body runs.
            this.Settings = new ConfigurationSettings(SettingsName);
            this.Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public virtual string SettingsName
        {
            get
            {
                return "FileImporterSettings";
            }
        }

        public ConfigurationSettings Settings { get; private set; }
        /// <summary>
        /// Reads and writes go straight to the bound setting's Value, so they follow the most
        /// recent rebinding.
        /// </summary>
        public string Path 
        {
            get
            {
                return path.Value;
            } 
            set
            {
                path.Value = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName.Value;
            }
            set
            {
                fileName.Value = value;
            }
        }

        public string Format
        {
            get
            {
                return format.Value;
            }
            set
            {
                format.Value = value;
            }
        }

        public string SettingsHeader
        {
            get
            {
                return "File Importer";
            }
        }

        public string SettingsDescription
        {
            get
            {
                return "Configuration settings for importing various file types in ACE, generally used for capture/analysis data import.";
            }
        }

        /// <summary>
        /// Hook for subclasses; it first runs inside the base constructor, before any subclass
        /// constructor body.
        /// </summary>
        protected virtual void DoConfigureSettings()
        {
        }

        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        /// <summary>
        /// Lookup-or-add keeps an existing value for each key, and only a missing key gets an empty
        /// default.
        /// </summary>
        private void ConfigureSettings()
        {
            // Get the configuration settings
            path = this.Settings.Items.GetSetting("Path") ?? this.Settings.AddItem(new ConfigurationSetting("Path", string.Empty));
            fileName = this.Settings.Items.GetSetting("FileName") ?? this.Settings.AddItem(new ConfigurationSetting("FileName", string.Empty));
            format = this.Settings.Items.GetSetting("Format") ?? this.Settings.AddItem(new ConfigurationSetting("Format", string.Empty));
            DoConfigureSettings();
        }
    }
}
