/*
 * Reads user defined sample ranges from a parent configuration setting into a list, once, at
 * construction. The constructor checks both arguments for null, stores them, sets the parent's
 * collection information and then calls ConfigureSettings. After that the list is not reloaded.
 * Each child item whose name matches "Channel_Name" gives one UserDefinedRange, built from its
 * Name, StartIndex and MaxSampleCount values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    /// <summary>
    /// Settings specific to the user defined ranges
    /// </summary>
    public class RangeSelectionSettings : ISettingsProviderDetails
    {
        public List<UserDefinedRange> UserDefinedRanges { get; } = new List<UserDefinedRange>();
        private ConfigurationSetting parent;
        public RangeSelectionSettings(ConfigurationSetting parent, string settingsName)
        {
            ValidationExtensions.AssertNotNull(parent, nameof(parent));
            ValidationExtensions.AssertNotNull(settingsName, nameof(settingsName));
            this.parent = parent;
            this.SettingsName = settingsName;
            this.parent.SetCollectionInformation(false, false, null, null, false);
            ConfigureSettings();
        }

        private void ConfigureSettings()
        {
            var ranges = parent?.Item;
            // A parent with no child items leaves the list empty.
            if (ranges == null) { return; }
            var settings = ranges.Where(i => i.Name.Contains("Channel_Name", true));
            if (settings == null) { return; }
            settings.ForEach(range =>
            {
                var name = range.Items.GetSetting("Name").Value;
                // Int32.Parse throws on text that is not an integer. For example, "0" and "1024"
                // give a range that starts at 0 and holds up to 1024 samples.
                UserDefinedRanges.Add(new UserDefinedRange(name, Int32.Parse(range.Items.GetSetting(nameof(UserDefinedRange.StartIndex)).Value), Int32.Parse(range.Items.GetSetting(nameof(UserDefinedRange.MaxSampleCount)).Value)));
            });
        }

        #region ISettingsProvider Implementation
        public string SettingsName { get; private set; }
        /// <summary>
        /// Each read builds a new instance that carries only the name, so edits to one returned
        /// instance are not seen by the next read.
        /// </summary>
        public ConfigurationSettings Settings { get { return new ConfigurationSettings(this.SettingsName); } }
        public string SettingsHeader => "FFT Range Selection";
        public string SettingsDescription => "Configuration settings for user defined frequency ranges, to ensure that discovered range settings will be applied.";
        #endregion
    }
}
