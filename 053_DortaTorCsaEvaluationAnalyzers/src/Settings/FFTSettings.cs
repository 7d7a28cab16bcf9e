/*
 * Holds the FFT analyzer options as strings in a named ConfigurationSettings collection and
 * exposes them as typed properties. The constructor creates that collection, subscribes to its
 * SettingsUpdated event and calls ConfigureSettings. ConfigureSettings binds each private
 * ConfigurationSetting field to the stored item of the same name, or adds the item with a default,
 * and attaches widgets and validators. Getters parse the bound item's text and setters write
 * formatted text back, so the fields must be bound before any property is read. ConfigureSettings
 * also creates the shared CustomBandSettings on its first run and reconfigures it with the current
 * window on every run.
 */
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Validation;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    public class FFTSettings : Data.Analysis.AnalysisSettingsBase, IFFTSettings
    {
        /// <summary>
        /// Each field points at the live item inside Settings, not at a copy, so a property write
        /// changes the stored value directly; ConfigureSettings rebinds all of them whenever the
        /// collection reports an update.
        /// </summary>
        private ConfigurationSetting window;
        private ConfigurationSetting fundamentalProvider;
        private ConfigurationSetting useCustomBandCalculation;
        private ConfigurationSetting overrideWorstOtherLabel;
        private ConfigurationSetting preset;
        private ConfigurationSetting harmonics;
        private ConfigurationSetting fullscale;
        private ConfigurationSetting fullscaleThd;
        private ConfigurationSetting hideDynamicRange;
        private ConfigurationSetting normalize;
        private ConfigurationSetting averagingIterations;
        private ConfigurationSetting useScaledWindowing;
        private ConfigurationSetting useDCOffsetCorrection;
        private ConfigurationSetting gridLineCount;

        /// <summary>
        /// Lower fraction bounds of the FFT spectrum, by default set to 0
        /// </summary>
        private ConfigurationSetting spectrumLeftBoundFraction;

        /// <summary>
        /// Upper fraction bounds of the FFT spectrum, by default set to 1.0
        /// </summary>
        private ConfigurationSetting spectrumRightBoundFraction;

        /// <summary>
        /// Flag to use rangeselection user settings
        /// </summary>
        private ConfigurationSetting useRangeSelectionSettings;
        /// <summary>
        /// Replaced by a freshly built instance on every CheckIsRangeSpecified call, so it reflects
        /// the range children present at the time of the last call.
        /// </summary>
        RangeSelectionSettings rangeSelectionSettings;

        /// <summary>
        /// The default name "FFTSettings" becomes SettingsName and so names the
        /// ConfigurationSettings collection built in the protected constructor.
        /// </summary>
        public FFTSettings() : this("FFTSettings")
        {
        }

        /// <summary>
        /// Backing value for MaxInterModLevel; it starts at 11 and is kept only in memory, so it is
        /// neither stored in Settings nor reset when ConfigureSettings runs again.
        /// </summary>
        int maxInterModLevel = 11;
        /// <summary>
        /// Settings must exist before ConfigureSettings runs, because every field is looked up in
        /// or added to it. The handler is attached first, so later updates to the collection re-run
        /// the same binding.
        /// </summary>
        protected FFTSettings(string settingsName) : base(settingsName)
        {
            Settings = new ConfigurationSettings(SettingsName);
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public SignalWindowingMode Window
        {
            get
            {
                SignalWindowingMode result = SignalWindowingMode.BH7;
                // Enum.TryParse overwrites result with the enum's zero value when parsing fails,
                // so BH7 is set again as the fallback.
                if (!Enum.TryParse(window.Value, out result))
                {
                    result = SignalWindowingMode.BH7;
                }
                return result;
            }
            set
            {
                // The "G" format writes the enum member name, for example "BH7CGScaled", which is
                // the value form the window validator in ConfigureSettings accepts.
                window.Value = value.ToString("G");
                // Forwards the new window to CustomBandSettings so its band settings follow the
                // choice. This relies on CustomBandSettings having been created by
                // ConfigureSettings during construction.
                CustomBandSettings.OnWindowSettingsChanged(value);
            }
        }
        public bool UseScaledWindowing
        {
            get
            {
                bool result = true;
                bool.TryParse(useScaledWindowing.Value, out result);
                return result;
            }
            set
            {
                useScaledWindowing.Value = value.ToString();
            }
        }
        public bool UseDCOffsetCorrection
        {
            get
            {
                bool result = true;
                bool.TryParse(useDCOffsetCorrection.Value, out result);
                return result;
            }
            set
            {
                useDCOffsetCorrection.Value = value.ToString();
            }
        }
        public FundamentalProvider FundamentalProvider
        {
            get
            {
                FundamentalProvider result = FundamentalProvider.HighestBinFundamentalTones;
                Enum.TryParse(fundamentalProvider.Value, out result);
                return result;
            }
            set
            {
                fundamentalProvider.Value = value.ToString("G");
            }
        }

        public bool UseCustomBandCalculation
        {
            get
            {
                bool result = false;
                bool.TryParse(useCustomBandCalculation.Value, out result);
                return result;
            }
            set
            {
                useCustomBandCalculation.Value = value.ToString();
            }
        }
        public string OverrideWorstOtherLabel
        {
            get
            {
                return overrideWorstOtherLabel.Value;
            }
            set
            {
                overrideWorstOtherLabel.Value = value;
            }
        }
        /// <summary>
        /// Settings for defining the start and stop frequencies of the FFT spectrum.
        /// </summary>
        public CustomBandSettings CustomBandSettings { get; private set; }
        /// <summary>
        /// Reads SingleTone whenever the stored text does not name an FFTAnalysisKind member, for
        /// example after the text has been edited by hand.
        /// </summary>
        public FFTAnalysisKind Preset
        {
            get
            {
                return Enum.TryParse<FFTAnalysisKind>(preset.Value, out FFTAnalysisKind result) ? result : FFTAnalysisKind.SingleTone;
            }
            set
            {
                preset.Value = value.ToString("G");
            }
        }
        public int NumberOfHarmonics
        {
            get
            {
                int result = 5;
                int.TryParse(harmonics.Value, out result);
                return result;
            }
            set
            {
                harmonics.Value = value.ToString();
            }
        }

        public bool PreferFullScalePower
        {
            get
            {
                bool result = true;
                bool.TryParse(fullscale.Value, out result);
                return result;
            }
            set
            {
                fullscale.Value = value.ToString();
            }
        }

        public bool PreferFullScaleThd
        {
            get
            {
                bool result = true;
                bool.TryParse(fullscaleThd.Value, out result);
                return result;
            }
            set
            {
                fullscaleThd.Value = value.ToString();
            }
        }

        public bool HideDynamicRange
        {
            get
            {
                bool result = true;
                bool.TryParse(hideDynamicRange.Value, out result);
                return result;
            }
            set
            {
                hideDynamicRange.Value = value.ToString();
            }
        }

        public bool Normalize
        {
            get
            {
                bool result = true;
                bool.TryParse(normalize.Value, out result);
                return result;
            }
            set
            {
                normalize.Value = value.ToString();
            }
        }
        /// <summary>
        /// int.TryParse leaves result at 0 when the stored text is not an integer, so unparseable
        /// text reads as 0 here.
        /// </summary>
        public int AveragingIterations
        {
            get
            {
                int.TryParse(averagingIterations.Value, out int result);
                return result;
            }
            set
            {
                averagingIterations.Value = value.ToString();
            }
        }
        public int GridLineCount
        {
            get
            {
                // Unparseable text falls back to -1, the same value ConfigureSettings stores as
                // the default and one the validator range of -1 to 100 allows.
                return int.TryParse(gridLineCount.Value, out int result) ? result : -1;
            }
            set
            {
                gridLineCount.Value = value.ToString();
            }
        }
        /// <summary>
        /// In-memory only, unlike the properties above that read and write Settings items.
        /// </summary>
        public int MaxInterModLevel
        {
            get
            {
                return maxInterModLevel;
            }
            set
            {
                maxInterModLevel = value;
            }
        }
        [Obsolete("Use SpectrumLeftBoundFraction setting in DataMetaInformation to set property per channel instead.")]
        public double SpectrumLeftBoundFraction
        {
            get
            {
                // double.TryParse leaves result at 0 when the text cannot be parsed, so the getter
                // then reads 0.
                double.TryParse(spectrumLeftBoundFraction.Value, out double result);
                return result;
            }
            set
            {
                spectrumLeftBoundFraction.Value = value.ToString();
            }
        }

        [Obsolete("Use SpectrumRightBoundFraction setting in DataMetaInformation to set property per channel instead.")]
        public double SpectrumRightBoundFraction
        {
            get
            {
                double.TryParse(spectrumRightBoundFraction.Value, out double result);
                return result;
            }
            set
            {
                spectrumRightBoundFraction.Value = value.ToString();
            }
        }

        /// <summary>
        /// Plain auto-property; its value is not written to Settings, so it is not part of the
        /// stored configuration.
        /// </summary>
        public bool IsComplex { get; set; }

        public string SettingsHeader
        {
            get
            {
                return "FFT Analyzer Settings";
            }
        }

        public string SettingsDescription
        {
            get
            {
                return "Analyzer configuration settings for FFT analyzers.";
            }
        }

        /// <summary>
        /// Looks for a user-defined range whose channel name matches id. It returns true with range
        /// set to the first match, and false with range null when the UseRangeSelectionSettings
        /// item is missing or no range names this channel.
        /// </summary>
        public bool CheckIsRangeSpecified(string id, out UserDefinedRange range)
        {
            range = null;

            ConfigurationSetting configurationSetting = Settings.Items.GetSetting("UseRangeSelectionSettings");
            if (configurationSetting == null)
            {
                return false;
            }

            // A new RangeSelectionSettings is built from the item on each call and replaces the
            // field, so ranges stored after an earlier call are still found.
            rangeSelectionSettings = new RangeSelectionSettings(configurationSetting, SettingsName);
            // Matching ignores case: id "ch1" matches a range whose ChannelName is "CH1".
            var ranges = rangeSelectionSettings.UserDefinedRanges.Where(r => { return r.ChannelName.EqualsIgnoreCase(id); });
            if (ranges != null && ranges.Any())
            {
                // When several ranges name the same channel, only the first one in
                // UserDefinedRanges is returned.
                range = rangeSelectionSettings.UserDefinedRanges?.FirstOrDefault(r => { return r.ChannelName.EqualsIgnoreCase(id); });
                return range != null;
            }

            return false;
        }

        /// <summary>
        /// Each item is taken from Settings by name when present and added with a default only when
        /// absent, so re-running this keeps stored values and only fills in missing items. Derived
        /// classes can override it to register further items.
        /// </summary>
        protected virtual void ConfigureSettings()
        {
            // Each element pairs a display label with the stored value; the stored value is the
            // enum member name, the same form the Window setter writes.
            VirtualEnumerationValidator<string> windowValidator = new VirtualEnumerationValidator<string>(new EnumerationElement<string>[]
                                                        {
                                                        new EnumerationElement<string>("Blackman Harris 4", SignalWindowingMode.BH4.ToString("G")),
                                                        new EnumerationElement<string>("Blackman Harris 7", SignalWindowingMode.BH7.ToString("G")),
                                                        new EnumerationElement<string>("Blackman Harris 7 Scaled", SignalWindowingMode.BH7CGScaled.ToString("G")),
                                                        new EnumerationElement<string>("Hann", SignalWindowingMode.Hann.ToString("G")),
                                                        new EnumerationElement<string>("None", SignalWindowingMode.None.ToString("G"))
                                                        });
            VirtualEnumerationValidator<string> fundamentalValidator = new VirtualEnumerationValidator<string>(new EnumerationElement<string>[]
                                                        {
                                                        new EnumerationElement<string>("Highest Bin", FundamentalProvider.HighestBinFundamentalTones.ToString("G")),
                                                        new EnumerationElement<string>("Mirror Image", FundamentalProvider.MirrorImageFundamentalTones.ToString("G")),
                                                        new EnumerationElement<string>("Fixed", FundamentalProvider.FixedFundamentalTones.ToString("G"))
                                                        });
            // The "None" label stores FFTAnalysisKind.Custom, so choosing "None" in the UI makes
            // Preset read back as Custom.
            VirtualEnumerationValidator<string> presetValidator = new VirtualEnumerationValidator<string>(new EnumerationElement<string>[]
                                                        {
                                                        new EnumerationElement<string>("Single Tone", FFTAnalysisKind.SingleTone.ToString("G")),
                                                        new EnumerationElement<string>("Two Tone", FFTAnalysisKind.TwoTone.ToString("G")),
                                                        new EnumerationElement<string>("None", FFTAnalysisKind.Custom.ToString("G"))
                                                        });
            var frequencyRangeValidator = new VirtualRangeValidator<double>(min: 0, max: double.MaxValue, increment: 1, prefix: Numerics.Prefixes.None, units: Numerics.Units.Hz);
            var normalizedFrequencyRangeValidator = new VirtualRangeValidator<decimal>(min: 0, max: decimal.MaxValue, increment: 0, prefix: Numerics.Prefixes.None, units: Numerics.Units.Hz);

            // A value loaded into an existing "Window" item wins over the BH7 default, which is
            // used only when the item has to be added.
            window = Settings.Items.GetSetting("Window") ?? Settings.AddItem(new ConfigurationSetting("Window", SignalWindowingMode.BH7.ToString("G")));
            window.SetUnserializedProperties(UI.Widgets.DropDownListBox, windowValidator);
            window.Widget = UI.Widgets.DropDownListBox;

            fundamentalProvider = Settings.Items.GetSetting("FundamentalProvider") ?? Settings.AddItem(new ConfigurationSetting("FundamentalProvider", FundamentalProvider.HighestBinFundamentalTones.ToString("G")));
            fundamentalProvider.SetUnserializedProperties(UI.Widgets.DropDownListBox, fundamentalValidator);
            fundamentalProvider.Widget = UI.Widgets.DropDownListBox;

            useCustomBandCalculation = Settings.Items.GetSetting("UseCustomBandCalculation") ?? Settings.AddItem(new ConfigurationSetting("UseCustomBandCalculation", true.ToString()));
            useCustomBandCalculation.Widget = UI.Widgets.CheckBox;

            overrideWorstOtherLabel = Settings.Items.GetSetting("OverrideWorstOtherLabel") ?? Settings.AddItem(new ConfigurationSetting("OverrideWorstOtherLabel", "Worst Other"));
            preset = Settings.Items.GetSetting("Preset") ?? Settings.AddItem(new ConfigurationSetting("Preset", FFTAnalysisKind.SingleTone.ToString("G")));
            preset.SetUnserializedProperties(UI.Widgets.DropDownListBox, presetValidator);
            // Harmonic count is limited to 1 through 11 in steps of 1; the item is created with
            // "5" when missing.
            VirtualRangeValidator<int> harmonicsValidator = new VirtualRangeValidator<int>(1, 11, 1);
            harmonics = Settings.Items.GetSetting("NumberOfHarmonics") ?? Settings.AddItem(new ConfigurationSetting("NumberOfHarmonics", "5"));
            harmonics.SetUnserializedProperties(UI.Widgets.TextBox, harmonicsValidator);

            fullscale = Settings.Items.GetSetting("PreferFullScalePower") ?? Settings.AddItem(new ConfigurationSetting("PreferFullScalePower", true.ToString()));
            fullscale.Widget = UI.Widgets.CheckBox;

            fullscaleThd = Settings.Items.GetSetting("PreferFullScaleThd") ?? Settings.AddItem(new ConfigurationSetting("PreferFullScaleThd", true.ToString()));
            fullscaleThd.Widget = UI.Widgets.CheckBox;

            hideDynamicRange = Settings.Items.GetSetting("HideDynamicRange") ?? Settings.AddItem(new ConfigurationSetting("HideDynamicRange", false.ToString()));

            normalize = Settings.Items.GetSetting("Normalize") ?? Settings.AddItem(new ConfigurationSetting("Normalize", true.ToString()));
            normalize.Widget = UI.Widgets.CheckBox;

            useScaledWindowing = Settings.Items.GetSetting("UseScaledWindowing") ?? Settings.AddItem(new ConfigurationSetting("UseScaledWindowing", false.ToString()));
            useScaledWindowing.Widget = UI.Widgets.CheckBox;

            useDCOffsetCorrection = Settings.Items.GetSetting("UseDCOffsetCorrection") ?? Settings.AddItem(new ConfigurationSetting("UseDCOffsetCorrection", false.ToString()));
            useDCOffsetCorrection.Widget = UI.Widgets.CheckBox;

            averagingIterations = Settings.Items.GetSetting("AveragingIterations") ?? Settings.AddItem(new ConfigurationSetting("AveragingIterations", "5"));
            // Averaging iterations are limited to 1 through 100 in steps of 1, with a default of
            // "5".
            VirtualRangeValidator<int> averagingIterationsValidator = new VirtualRangeValidator<int>(1, 100, 1);
            averagingIterations.SetUnserializedProperties(UI.Widgets.TextBox, averagingIterationsValidator);

            // Created only on the first run; later runs triggered by SettingsUpdated reuse the
            // instance. It must come after window and useCustomBandCalculation are bound, because
            // the Window getter reads window.Value.
            if (CustomBandSettings == null)
            {
                CustomBandSettings = new CustomBandSettings(useCustomBandCalculation, Window, SettingsName);
            }
            CustomBandSettings.ConfigureSettings(useCustomBandCalculation, Window);

            // Stored as bool.TrueString when added; CheckIsRangeSpecified later reads this same
            // item by name to build its range list.
            useRangeSelectionSettings = Settings.Items.GetSetting("UseRangeSelectionSettings") ?? Settings.AddItem(new ConfigurationSetting("UseRangeSelectionSettings", bool.TrueString));
            useRangeSelectionSettings.Widget = UI.Widgets.CheckBox;

            gridLineCount = Settings.Items.GetSetting("GridLineCount") ?? Settings.AddItem(new ConfigurationSetting("GridLineCount", "-1"));
            // -1 is the lowest allowed count and is also the stored default.
            VirtualRangeValidator<int> gridLineCountValidator = new VirtualRangeValidator<int>(-1, 100, 1);
            gridLineCount.SetUnserializedProperties(UI.Widgets.TextBox, gridLineCountValidator);

            // Both bound fractions are limited to the range 0 to 1, with double.Epsilon, the
            // smallest positive double, as the step size.
            VirtualRangeValidator<double> leftBoundFractionValidator = new VirtualRangeValidator<double>(0, 1, double.Epsilon);
            spectrumLeftBoundFraction = Settings.Items.GetSetting("SpectrumLeftBoundFraction") ?? Settings.AddItem(new ConfigurationSetting("SpectrumLeftBoundFraction", "0"));
            spectrumLeftBoundFraction.SetUnserializedProperties(UI.Widgets.TextBox, leftBoundFractionValidator);

            VirtualRangeValidator<double> rightBoundFractionValidator = new VirtualRangeValidator<double>(0, 1, double.Epsilon);
            spectrumRightBoundFraction = Settings.Items.GetSetting("SpectrumRightBoundFraction") ?? Settings.AddItem(new ConfigurationSetting("SpectrumRightBoundFraction", "1"));
            spectrumRightBoundFraction.SetUnserializedProperties(UI.Widgets.TextBox, rightBoundFractionValidator);

            // Runs only after every item above has been bound or added to Settings.
            base.ConfigureUISettings();
        }

        /// <summary>
        /// Re-running the binding lets the fields point at the items now held in the updated
        /// collection and adds any item that is missing.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }
    }
}
