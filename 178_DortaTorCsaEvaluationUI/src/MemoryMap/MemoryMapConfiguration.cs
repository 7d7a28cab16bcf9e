/*
 * Keeps a "Memory Map" settings group that holds one row per memory map list column. Each row has
 * a text "Column Header" entry and a check box "Enabled" entry. The constructor seeds the default
 * column table, creates the settings root and then builds the group. Every SettingsUpdated event
 * reruns the same build, which adds rows that are absent and reattaches widgets and validators to
 * rows already present.
 */
using System;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap
{
    [GlobalSettings]
    public class MemoryMapConfiguration : ISettingsProviderDetails
    {
        /// <summary>
        /// Maps column header text to its default enabled state; its keys fix which rows the group
        /// is made to contain.
        /// </summary>
        private readonly StringKeyDictionary<bool> columnDefaultValues;
        private ConfigurationSetting memoryMapSettings;

        public MemoryMapConfiguration()
        {
            // Every column starts enabled except "Bit Slice".
            columnDefaultValues = new StringKeyDictionary<bool>
                                      {
                                          { "Name", true },
                                          { "Register Map", true },
                                          { "Page Group", true },
                                          { "Functional Group", true },
                                          { "Bit Slice", false },
                                          { "Side Effects", true },
                                          { "Modified", true },
                                          { "Data (Hex)", true },
                                          { "Data (Binary)", true },
                                      };

            Settings = new ConfigurationSettings { Name = this.SettingsName };
            // Subscribed before the first ConfigureSettings call, so any later update rebuilds the
            // group from whatever Items the settings then hold.
            Settings.SettingsUpdated += this.OnSettingsUpdated;

            ConfigureSettings();
        }

        public string SettingsName
        {
            get { return "Memory Map"; }
        }

        public string SettingsHeader
        {
            get { return "Memory Map Preferences"; }
        }

        public string SettingsDescription
        {
            get { return "Configure memory map options, e.g. show/hide columns in the memory map list style view."; }
        }

        public ConfigurationSettings Settings { get; }

        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            this.ConfigureSettings();
        }

        private void ConfigureSettings()
        {
            string MemMapSettingsName = "Memory Map";
            // Reuses an existing "Memory Map" child when one is present, so repeated runs never
            // add a second group.
            this.memoryMapSettings = this.Settings.Items.GetSetting(MemMapSettingsName) ?? this.Settings.AddItem(new ConfigurationSetting(MemMapSettingsName));
            this.AddRows();

            memoryMapSettings.SetCollectionInformation(false, false, null);
        }

        private void AddRows()
        {
            foreach (string header in columnDefaultValues.Keys)
            {
                // Rows are keyed by header plus " Column"; for example, "Data (Hex)" looks up
                // "Data (Hex) Column".
                ConfigurationSetting columnSetting = this.memoryMapSettings.Items.GetSetting(header + " Column");
                if (columnSetting == null)
                {
                    // A new row gets its default value, which bool.ToString stores as "True" or
                    // "False".
                    columnSetting = AddRow(header, columnDefaultValues[header]);
                    memoryMapSettings.AddItem(columnSetting);
                }
                else
                    SetWidgetProperty(columnSetting);
            }
        }

        private ConfigurationSetting AddRow(string columnHeader, bool enabled)
        {
            ConfigurationSetting columnRowSetting = new ConfigurationSetting(columnHeader + " Column");
            columnRowSetting.AddItem(new ConfigurationSetting("Column Header", columnHeader))
                            .SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>());
            columnRowSetting.AddItem(new ConfigurationSetting("Enabled", enabled.ToString()))
                            .SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>());

            return columnRowSetting;
        }

        /// <summary>
        /// Rows that AddRows finds already present come here instead of AddRow, so their widget and
        /// validator are set again. Both the "Column Header" and "Enabled" children must exist,
        /// because the GetSetting results are used without a null check.
        /// </summary>
        private void SetWidgetProperty(ConfigurationSetting setting)
        {
            ConfigurationSetting headerSetting = setting.Items.GetSetting("Column Header");
            ConfigurationSetting enabledSetting = setting.Items.GetSetting("Enabled");

            headerSetting.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>());
            enabledSetting.SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>());
        }
    }
}
