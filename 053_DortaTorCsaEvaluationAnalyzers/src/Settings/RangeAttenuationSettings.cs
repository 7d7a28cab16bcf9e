/*
 * Builds a list of attenuation ranges from the child items of a parent ConfigurationSetting, once,
 * at construction. Each child whose name contains "Atten_Range" becomes one
 * UserDefinedAttenuationRange, with its bounds and attenuation parsed from that child's sub-items.
 * Later changes to the parent are not reflected in the list.
 */
using DortaTor.Csa.Settings;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    public class RangeAttenuationSettings : ISettingsProviderDetails
    {
        private ConfigurationSetting parent;
        public RangeAttenuationSettings(ConfigurationSetting parent, string settingsName)
        {
            SettingsName = settingsName;
            this.parent = parent;
            UserDefinedRanges = new List<UserDefinedAttenuationRange>();
            ConfigureSettings();
        }

        public List<UserDefinedAttenuationRange> UserDefinedRanges { get; }

        public string SettingsName { get; }

        /// <summary>
        /// Each read constructs a separate ConfigurationSettings, so anything changed on a returned
        /// instance is not seen by the next read.
        /// </summary>
        public ConfigurationSettings Settings
        {
            get
            {
                return new ConfigurationSettings(SettingsName);
            }
        }

        public string SettingsHeader
        {
            get
            {
                return "Frequency Attenuation Ranges";
            }
        }

        public string SettingsDescription
        {
            get
            {
                return "Configuration settings for frequency range attenuation. Configure ranges of frequencies for attenuation.";
            }
        }

        /// <summary>
        /// A null parent, or a parent with no Item collection, leaves UserDefinedRanges empty.
        /// </summary>
        private void ConfigureSettings()
        {
            var settings = parent?.Item;
            if (settings == null)
            {
                return;
            }
            IEnumerable<ConfigurationSetting> rangeItems = settings.Where(i => { return i.Name.Contains("Atten_Range", true); });
            if (rangeItems == null)
            {
                return;
            }

            rangeItems.ForEach(range =>
            {
                // Every range takes its name from the parent's "Name" value, not from the child.
                // double.Parse throws a FormatException on non-numeric text, and that exception
                // propagates out of the constructor.
                UserDefinedRanges.Add(new UserDefinedAttenuationRange
                (
                     name: parent.Items.GetValue("Name"),
                     lowerBound: double.Parse(range.Items.GetSetting("LowerBound").Value),
                     upperBound: double.Parse(range.Items.GetSetting("UpperBound").Value),
                     attenuation: double.Parse(range.Items.GetSetting("Attenuation").Value),
                     channelFilter: range.Items.GetValue("ChannelFilter")
                ));

            });
        }
    }
}
