/*
 * Offers a user-editable table of frequency ranges, each with a dB attenuation and a channel
 * filter, stored as child rows of a parent ConfigurationSetting. The constructor registers the
 * add, remove and validate callbacks with the parent and restores each existing row. RestoreRow
 * sets display names, widgets and validators, records the row name in the UniqueNamer and marks
 * the channel filter in channelActiveDictionary. New rows pass through the same RestoreRow path,
 * and removal undoes the name and the filter flag. Enumeration reads the parent's rows at call
 * time and parses them into UserDefinedAttenuationRange objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class UserDefinedAttenuationRangeCollection : ISettingsProviderDetails, IEnumerable<UserDefinedAttenuationRange>
    {

        #region Constant Names
        private const string NameSettingName = "Name";
        private const string ChannelFilterSettingName = "ChannelFilter";
        private const string UpperBoundSettingName = "UpperBound";
        private const string LowerBoundSettingName = "LowerBound";
        private const string AttenuationSettingName = "Attenuation";

        #endregion
        #region Fields

        /// <summary>
        /// Tracks row names so each added row gets a name not already in use; RemoveRowAction frees
        /// a name again.
        /// </summary>
        private readonly UniqueNamer namer;
        /// <summary>
        /// Maps the channel filter text to an active flag. Restoring a row sets the flag to true,
        /// removing it sets the flag to false, and entries are never deleted.
        /// </summary>
        private Dictionary<string, bool> channelActiveDictionary = new Dictionary<string, bool>();
        private readonly IEnumerable<string> availableChannels;

        /// <summary>
        /// Owns the rows; every read and write of a range goes through its Items.
        /// </summary>
        private ConfigurationSetting parent;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedAttenuationRangeCollection"/> class.
        /// </summary>
        /// <param name="parent">The parent setting for this configuration.</param>
        /// <param name="name">Name of the setting.</param>
        /// <param name="availableChannels">The available channels.</param>
        public UserDefinedAttenuationRangeCollection(ConfigurationSetting parent, string name, IEnumerable<string> availableChannels)
        {
            name.AssertNotNullOrEmpty(nameof(name));
            availableChannels.AssertNotNull(nameof(availableChannels));
            parent.AssertNotNull(nameof(parent));
            this.availableChannels = availableChannels;
            namer = new UniqueNamer();
            SettingsName = name;
            this.parent = parent;

            // Needs parent to be assigned first, since every row is restored from parent.Items.
            InitializeSettings();
        }
        #endregion

        #region ISettingsProviderDetails Members
        /// <summary>
        /// Gets the name of the configuration settings provider.  This is also the name of the settings file.
        /// </summary>
        public string SettingsName { get; }

        /// <summary>
        /// Gets the settings tree
        /// </summary>
        public ConfigurationSettings Settings { get { return new ConfigurationSettings(SettingsName, new[] { this.parent }); } }

        /// <summary>
        /// Gets the displayed name of the configuration settings.
        /// </summary>
        public string SettingsHeader { get { return "Frequency Range Collection"; } }

        /// <summary>
        /// Gets the description of the configuration settings.
        /// </summary>
        public string SettingsDescription { get { return "Configuration settings for the collection of frequency range attenuation. Configure the collection settings for all custom attenuation ranges defined."; } }
        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Rows that have an empty name or unparseable numbers are skipped without
        /// error. Parsing uses the current culture.
        /// </summary>
        public IEnumerator<UserDefinedAttenuationRange> GetEnumerator()
        {
            // Rows are read live from the parent on each enumeration, so rows added or edited
            // since the last pass are included.
            foreach (ConfigurationSetting row in parent.Items)
            {
                double lowerBound, upperBound, attenuation;
                string channelFilter = row.GetValue(ChannelFilterSettingName);
                string name = row.GetValue(NameSettingName);

                // A blank channel filter is kept, as the instructions say blank applies to all
                // channels.
                if (string.IsNullOrEmpty(name) || !double.TryParse(row.GetValue(LowerBoundSettingName), out lowerBound) ||
                     !double.TryParse(row.GetValue(UpperBoundSettingName), out upperBound) || !double.TryParse(row.GetValue(AttenuationSettingName), out attenuation))
                    continue;

                yield return new UserDefinedAttenuationRange(name, lowerBound, upperBound, attenuation, channelFilter);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the typed one.
            return GetEnumerator();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Iterates and initializes the rows.
        /// </summary>
        private void InitializeSettings()
        {
            parent.Instructions = "The attenuation ranges selection allows the user to specify frequency ranges along with an attenuation value in dB. Positive dB values decrease the amplitude. " +
                                  "A blank ChannelFilter selection applies to all channels. The ChannelFilter accepts wildcards (*) and comma separated values.";
            // Hands the row callbacks to the parent, so adding, removing and validating rows all
            // run through this class.
            parent.SetCollectionInformation(true, true, AddRowFunction, RemoveRowAction, ValidationFunction);
            foreach (var row in parent.Items)
            {
                RestoreRow(row);
            }
        }

        /// <summary>
        /// Removes the row action.
        /// </summary>
        /// <param name="setting"></param>
        private void RemoveRowAction(string setting)
        {
            // The filter is read before the row is removed, because it cannot be found afterwards.
            // The null-conditional operators cover a missing row or a missing filter item.
            string filter = parent.Items.GetSetting(setting)?.Items.GetSetting(ChannelFilterSettingName)?.Value;
            parent.RemoveItem(setting);
            namer.RemoveName(setting);
            // The flag is set to false rather than the key being removed, and only for filters
            // already recorded.
            if (filter != null && channelActiveDictionary.ContainsKey(filter))
                channelActiveDictionary[filter] = false;
        }

        /// <summary>
        /// Restores the row's.
        /// </summary>
        private void RestoreRow(ConfigurationSetting row)
        {
            // Each item of a row is optional; a missing item is skipped and gets no widget or
            // display name.
            ConfigurationSetting rowNameSetting = row.Items.GetSetting(NameSettingName);
            if (rowNameSetting != null)
            {
                rowNameSetting.DisplayName = NameSettingName;
                rowNameSetting.Widget = Widgets.TextBox;
                // Records the row setting's own name, not the value of its Name item, so
                // CheckAndRename will not hand it out again.
                namer.AddUsedName(row.Name);

            }

            ConfigurationSetting rowFilterSetting = row.Items.GetSetting(ChannelFilterSettingName);
            if (rowFilterSetting != null)
            {
                rowFilterSetting.DisplayName = "Channel Filter";
                rowFilterSetting.Widget = Widgets.TextBox;
            }

            // Both bounds use a NumericUpDown with a Tera-hertz prefix over the full double range;
            // attenuation uses a text box in dB.
            ConfigurationSetting rowLowerBoundSetting = row.Items.GetSetting(LowerBoundSettingName)
                ?.SetUnserializedProperties(Widgets.NumericUpDown, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 
                double.Epsilon, Prefixes.Tera, Units.Hz));
            if (rowLowerBoundSetting != null)
            {
                rowLowerBoundSetting.DisplayName = "Lower Bound";
            }

            ConfigurationSetting rowUpperBoundSetting = row.Items.GetSetting(UpperBoundSettingName)
                ?.SetUnserializedProperties(Widgets.NumericUpDown, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
                double.Epsilon, Prefixes.Tera, Units.Hz));
            if (rowUpperBoundSetting != null)
            {
                rowUpperBoundSetting.DisplayName = "Upper Bound";
            }

            ConfigurationSetting rowAttenuationSetting = row.Items.GetSetting(AttenuationSettingName)
                ?.SetUnserializedProperties(Widgets.TextBox, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.dB));
            if (rowAttenuationSetting != null)
            {
                rowAttenuationSetting.DisplayName = "Attenuation (dB)";
            }


            // A filter of "None", in any letter case, is not recorded; any other value, the empty
            // default included, is marked active.
            if (!rowFilterSetting.Value.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                channelActiveDictionary[rowFilterSetting.Value] = true;
            }

        }

        /// <summary>
        /// Adds a row.
        /// </summary>
        /// <param name="currentItems">The current items.</param>
        /// <returns>The created settings</returns>
        private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
        {
            // The base name "Atten_Range" is changed by the namer when it is already taken, and
            // the row's Name item starts with the same final name.
            string instanceName = namer.CheckAndRename("Atten_Range");

            ConfigurationSetting row = new ConfigurationSetting(instanceName);

            row.AddItem(new ConfigurationSetting(NameSettingName, instanceName));
            row.AddItem(new ConfigurationSetting(ChannelFilterSettingName, string.Empty));
            // The defaults are stored as strings, so GetEnumerator parses them like saved values:
            // 0 to 1000 with 2 dB. The empty filter applies to all channels.
            row.AddItem(new ConfigurationSetting(LowerBoundSettingName, "0"));
            row.AddItem(new ConfigurationSetting(UpperBoundSettingName, "1000"));
            row.AddItem(new ConfigurationSetting(AttenuationSettingName, "2"));
           
            // Gives the new row the same widgets and validators as the restored rows, and records
            // its name and filter.
            RestoreRow(row);

            return row;
        }

        private ValidationResult ValidationFunction(ConfigurationSetting setting, string settingName)
        {
            // Every edit is accepted here; rows whose numbers fail to parse are dropped later by
            // GetEnumerator.
            return ValidationResult.Success;
        }

        #endregion
    }
}
