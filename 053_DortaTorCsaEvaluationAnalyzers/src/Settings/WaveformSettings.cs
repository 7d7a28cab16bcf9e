/*
 * Exposes one boolean setting, UseDigitalLine, which is stored as text in a ConfigurationSettings
 * collection created in the constructor. The constructor subscribes to SettingsUpdated before it
 * calls ConfigureSettings. Every update then calls ConfigureSettings again, which binds the field
 * to the current item. Derived classes pass their own settings name and can override
 * ConfigureSettings.
 */
using System;

using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    public class WaveformSettings : AnalysisSettingsBase
    {
        public WaveformSettings() : this("WaveformSettings")
        {
        }

        protected WaveformSettings(string settingsName): base(settingsName)
        {
            base.Settings = new ConfigurationSettings(this.SettingsName);
            base.Settings.SettingsUpdated += OnSettingsUpdated;

            ConfigureSettings();
        }

        #region Settings
        private ConfigurationSetting useDigitalLine;
        // Order these in alphabetical order
        public bool UseDigitalLine
        {
            get
            {
                bool defaultValue = true;
                bool parsedValue;
                // Text that does not parse, such as "yes", gives true, the same value stored when
                // the item is first added.
                var result = Boolean.TryParse(useDigitalLine.Value, out parsedValue);
                return result ? parsedValue : defaultValue;
            }
            set
            {
                useDigitalLine.Value = value.ToString();
            }
        }
        #endregion

        #region Base Class Implementation
        protected virtual void ConfigureSettings()
        {
            // An existing item with this name is reused, so binding again after an update keeps
            // the stored value and adds no duplicate.
            useDigitalLine = this.Settings.Items.GetSetting(nameof(UseDigitalLine)) ?? this.Settings.AddItem(new ConfigurationSetting(nameof(UseDigitalLine), Boolean.TrueString));
            useDigitalLine.Widget = Widgets.CheckBox;
            base.ConfigureUISettings();
        }

        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }
        #endregion
    }
}
