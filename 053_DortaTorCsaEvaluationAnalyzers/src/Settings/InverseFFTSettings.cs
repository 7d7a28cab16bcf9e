/*
 * Exposes the inverse-FFT options as typed properties over string-valued ConfigurationSetting
 * entries in the inherited Settings collection. The constructor subscribes to SettingsUpdated and
 * then runs ConfigureInverseFftSettings, which looks up each entry by key and adds it with a
 * default only when it is absent. The same method reruns on every update, so the cached fields
 * always refer to entries found in the current collection. Getters parse the stored text and
 * setters write the text form back. GetAttenuationRange builds range attenuation data from the
 * UseRangeAttenuationSettings entry and filters it by channel.
 */
namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Analysis.Enumerations;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Settings for Inverse FFT analysis.
    /// </summary>
    public class InverseFFTSettings : WaveformSettings
    {
        private ConfigurationSetting suppressFundamental;
        private ConfigurationSetting suppressFundamentalBins;
        private RangeAttenuationSettings rangeAttenuationSettings;
        private ConfigurationSetting useRangeAtennuationSettings;
        private ConfigurationSetting window;
        private ConfigurationSetting useScaledWindowing;
        private ConfigurationSetting useChopToCoherent;

        /// <inheritdoc />
        public InverseFFTSettings()
            : base("InverseFFTSettings")
        {
            // The handler reruns the lookup-or-add step after each update, re-fetching every
            // cached field from the collection; the initial call below binds the fields once for
            // the new instance.
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;
            this.ConfigureInverseFftSettings();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [suppress fundamental].
        /// </summary>
        /// <value>
        /// <c>true</c> if [suppress fundamental]; otherwise, <c>false</c>.
        /// </value>
        public bool SuppressFundamental
        {
            get
            {
                bool value = true;
                // Stored text must be a boolean such as "True" or "false" (case is ignored); any
                // other text, or null, yields false, because TryParse writes false to its out
                // argument when it fails.
                bool.TryParse(this.suppressFundamental.Value, out value);
                return value;
            }
            
            set
            {
                this.suppressFundamental.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the suppress fundamental bins.
        /// </summary>
        /// <value>
        /// The suppress fundamental bins.
        /// </value>
        public int SuppressFundamentalBins
        {
            get
            {
                var value = 4;
                // When the stored text is not an integer, TryParse writes 0 to the out argument,
                // so the result is 0 rather than the initial 4.
                int.TryParse(this.suppressFundamentalBins.Value, out value);
                return value;
            }

            set
            {
                this.suppressFundamentalBins.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the window value
        /// </summary>
        /// <value>
        /// Window value
        /// </value>
        public SignalWindowingMode Window
        {
            get
            {
                // The stored value is the enum name written by the setter; text that does not
                // parse as a SignalWindowingMode falls back to BH7, which is also the default
                // entry created in ConfigureInverseFftSettings.
                return Enum.TryParse(this.window.Value, out SignalWindowingMode value) ? value : SignalWindowingMode.BH7;
            }

            set
            {
                this.window.Value = value.ToString("G");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use scaled windowing].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use scaled windowing]; otherwise, <c>false</c>.
        /// </value>
        public bool UseScaledWindowing
        {
            get
            {
                var value = true;
                bool.TryParse(this.useScaledWindowing.Value, out value);
                return value;
            }

            set
            {
                this.useScaledWindowing.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the use chop to coherent setting value.
        /// </summary>
        /// <value>
        /// Use chop to coherent setting value.
        /// </value>
        public bool UseChopToCoherent
        {
            get
            {
                bool value = true;
                bool.TryParse(this.useChopToCoherent.Value, out value);
                return value;
            }

            set
            {
                this.useChopToCoherent.Value = value.ToString();
            }
        }

        /// <summary>
        /// gets all allowed ranges
        /// </summary>
        /// <param name="channelId">The channel identifier.</param>
        /// <returns>The attenuation ranges allowed for the channel.</returns>
        public IEnumerable<UserDefinedAttenuationRange> GetAttenuationRange(string channelId)
        {
            // A new RangeAttenuationSettings object replaces the field on every call, so each call
            // reflects the current UseRangeAttenuationSettings entry.
            this.rangeAttenuationSettings = new RangeAttenuationSettings(useRangeAtennuationSettings, SettingsName);
            
            // Where is lazy, so IsAllowed runs per range only when the caller enumerates the
            // result.
            return rangeAttenuationSettings.UserDefinedRanges.Where(r => IsAllowed(channelId, r.ChannelFilter));
        }

        /// <summary>
        /// A blank source path never matches. A blank filter lets every non-blank path through.
        /// Otherwise the filter becomes a case-insensitive regex via GetRegexFromCsv, and the path
        /// must match it; for example, an empty filter with a path "Ch1" returns true.
        /// </summary>
        private static bool IsAllowed(string sourcePath, string channelFilter)
        {
            if (String.IsNullOrWhiteSpace(sourcePath))
            {
                return false;
            }

            if (!String.IsNullOrWhiteSpace(channelFilter) &&
                !channelFilter.GetRegexFromCsv(RegexOptions.IgnoreCase).IsMatch(sourcePath))
            {
                return false;
            }

            // default allow;
            return true;
        }

        private void ConfigureInverseFftSettings()
        {
            // Each entry uses the same lookup-or-add pattern: an existing entry keeps its stored
            // value, and only a missing key gets the default shown. Keys must stay identical to
            // the persisted names, or a new default entry is added.
            this.useRangeAtennuationSettings = this.Settings.Items.GetSetting("UseRangeAttenuationSettings")
                ?? this.Settings.AddItem(new ConfigurationSetting("UseRangeAttenuationSettings", bool.TrueString));

            this.suppressFundamentalBins = this.Settings.Items.GetSetting("SuppressFundamentalBins")
                                           ?? this.Settings.AddItem(
                                               new ConfigurationSetting("SuppressFundamentalBins", "4"));

            this.suppressFundamental = this.Settings.Items.GetSetting("SuppressFundamental")
                                           ?? this.Settings.AddItem(
                                               new ConfigurationSetting("SuppressFundamental", false.ToString()));

                // The widget is assigned on every call, so entries that already existed get it
                // too.
                this.suppressFundamental.Widget = Widgets.RadioButton;

            // Pairs each display label with the enum name that is actually stored; for example,
            // choosing "Blackman Harris 7" stores BH7, which the Window getter parses back.
            var enumerationValidator = new VirtualEnumerationValidator<string>(new EnumerationElement<string>[]
            {
                    new EnumerationElement<string>("Blackman Harris 4", SignalWindowingMode.BH4.ToString("G")),
                    new EnumerationElement<string>("Blackman Harris 7", SignalWindowingMode.BH7.ToString("G")),
                    new EnumerationElement<string>("Blackman Harris 7 Scaled", SignalWindowingMode.BH7CGScaled.ToString("G")),
                    new EnumerationElement<string>("Hann", SignalWindowingMode.Hann.ToString("G")),                
                    new EnumerationElement<string>("None", SignalWindowingMode.None.ToString("G")),
            });

            this.window = this.Settings.Items.GetSetting("Window") ?? this.Settings.AddItem(
                new ConfigurationSetting("Window", SignalWindowingMode.BH7.ToString("G")));

            // The validator limits the drop-down to the five listed windows.
            this.window.SetUnserializedProperties(Widgets.DropDownListBox, enumerationValidator);
            this.window.Widget = Widgets.DropDownListBox;

            this.useScaledWindowing = this.Settings.Items.GetSetting("UseScaledWindowing")
                ?? this.Settings.AddItem(new ConfigurationSetting("UseScaledWindowing", false.ToString()));

            this.useScaledWindowing.Widget = Widgets.RadioButton;

            this.useChopToCoherent = this.Settings.Items.GetSetting("UseChopToCoherent")
                ?? this.Settings.AddItem(new ConfigurationSetting("UseChopToCoherent", false.ToString()));

            this.useChopToCoherent.Widget = Widgets.RadioButton;
        }

        /// <summary>
        /// Raised by the settings collection; it rebinds all fields as described at the
        /// constructor.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            this.ConfigureInverseFftSettings();
        }
    }
}
