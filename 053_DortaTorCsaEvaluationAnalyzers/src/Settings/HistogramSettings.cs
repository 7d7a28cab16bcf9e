/*
 * Holds the histogram analyzer options in a named ConfigurationSettings collection and exposes
 * them as typed properties that parse and write the stored strings. The constructor creates the
 * collection, hooks SettingsUpdated to ConfigureSettings, and binds the three stored items to
 * existing entries or adds them with defaults. It then sets Bits, which is kept only in memory.
 */
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Validation;
using System;

namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    public class HistogramSettings : Data.Analysis.AnalysisSettingsBase, IHistogramSettings
    {
        private ConfigurationSetting maxBins;

        private ConfigurationSetting groundedInputTesting;
        private ConfigurationSetting groundedInputBits;

        public HistogramSettings() : this("HistogramSettings")
        { }

        /// <summary>
        /// Settings has to exist before ConfigureSettings runs. Bits is assigned last and does not
        /// depend on the stored items.
        /// </summary>
        public HistogramSettings(string name) : base(name)
        {
            Settings = new ConfigurationSettings(SettingsName);
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
            // Bits is a plain auto-property, so this 14 is not written to Settings and is not
            // restored when ConfigureSettings runs again.
            Bits = 14;
        }

        public bool GroundedInputTesting
        {
            get
            {
                bool result = true;
                bool.TryParse(groundedInputTesting.Value, out result);
                return result;
            }
            set
            {
                groundedInputTesting.Value = value.ToString();
            }
        }

        public int GroundedInputBits
        {
            get
            {
                int result = 6;
                int.TryParse(groundedInputBits.Value, out result);
                return result;
            }
            set
            {
                groundedInputBits.Value = value.ToString();
            }
        }

        public int Bits { get; set; }

        public int MaxBins
        {
            get
            {
                int result = -1;
                int.TryParse(maxBins.Value, out result);
                return result;
            }
            set
            {
                maxBins.Value = value.ToString();
            }
        }

        public string SettingsHeader
        {
            get
            {
                return "Histogram Analyzer Settings";
            }
        }
        public string SettingsDescription
        {
            get
            {
                return "Analyzer configuration settings for Histogram analyzers.";
            }
        }

        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        /// <summary>
        /// Existing items keep their stored values. Missing items are added with
        /// GroundedInputTesting "False", GroundedInputBits "6" and MaxBins "-1". Of these, only
        /// GroundedInputTesting is given a widget here.
        /// </summary>
        private void ConfigureSettings()
        {
            groundedInputTesting = Settings.Items.GetSetting("GroundedInputTesting") ?? Settings.AddItem(new ConfigurationSetting("GroundedInputTesting", false.ToString()));
            groundedInputTesting.Widget = UI.Widgets.CheckBox;

            groundedInputBits = Settings.Items.GetSetting("GroundedInputBits") ?? Settings.AddItem(new ConfigurationSetting("GroundedInputBits", "6"));

            maxBins = Settings.Items.GetSetting("MaxBins") ?? Settings.AddItem(new ConfigurationSetting("MaxBins", "-1"));

            base.ConfigureUISettings();
        }
    }
}
