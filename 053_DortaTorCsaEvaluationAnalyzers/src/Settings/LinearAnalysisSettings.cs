/*
 * Holds the INL, DNL and linearity options as string entries in a ConfigurationSettings collection
 * that the constructor creates under SettingsName. After the collection is created, the
 * constructor subscribes to its updates and calls ConfigureSettings. ConfigureSettings fetches or
 * adds each entry with its default, attaches a widget and validator, and then hands over to
 * ConfigureUISettings. The same method reruns on every update. Typed properties parse the stored
 * text on each read and write the text form back on each set.
 */
namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using System;
    using DortaTor.Csa.Evaluation.Data.Analysis;
    using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Settings for INL / DNL / Linearity Analysis.
    /// </summary>
    public class LinearAnalysisSettings : AnalysisSettingsBase,
        ILinearAnalysisSettings,
        ILinearClippingSettings
    {
        private ConfigurationSetting fullCodes;
        private ConfigurationSetting truncation;
        private ConfigurationSetting averagingIterations;
        private ConfigurationSetting trimZeros;

        /// <inheritdoc />
        public LinearAnalysisSettings() : base("INLSettings")
        {
            // The collection must exist before the subscription and before ConfigureSettings,
            // because both use this.Settings.
            this.Settings = new ConfigurationSettings(this.SettingsName);
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;
            this.ConfigureSettings();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [fully codes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [fully codes]; otherwise, <c>false</c>.
        /// </value>
        public bool FullCodes
        {
            get
            {
                var value = false;
                // A new entry defaults to "True"; text that is not a boolean reads as false.
                bool.TryParse(this.fullCodes.Value, out value);
                return value;
            }

            set
            {
                this.fullCodes.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the averaging iterations.
        /// </summary>
        /// <value>
        /// The number of iterations
        /// </value>
        public int AveragingIterations
        {
            get
            {
                // Unparsable text reads as 0, even though the attached validator is built with 1
                // and Int32.MaxValue as bounds.
                int.TryParse(this.averagingIterations.Value, out var value);
                return value;
            }

            set
            {
                this.averagingIterations.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the truncation setting value.
        /// </summary>
        /// <value>
        /// Truncation setting value.
        /// </value>
        public int Truncation
        {
            get
            {
                // A failed parse overwrites the initial 16 with 0; a new entry starts at "3".
                var value = 16;
                int.TryParse(this.truncation.Value, out value);
                return value;
            }

            set
            {
                this.truncation.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the trim setting value
        /// </summary>
        /// <value>
        /// Trim setting value
        /// </value>
        public bool TrimLeadingAndTrailingZeros
        {
            get
            {
                // A new entry starts at "False", and unparsable text also reads as false.
                bool value = true;
                bool.TryParse(this.trimZeros.Value, out value);
                return value;
            }

            set
            {
                this.trimZeros.Value = value.ToString();
            }
        }

        /// <inheritdoc />
        public string SettingsHeader
        {
            get
            {
                return "INL Analyzer Settings";
            }
        }

        /// <inheritdoc />
        public string SettingsDescription
        {
            get
            {
                return "Analyzer configuration settings for INL analyzers.";
            }
        }

        /// <summary>
        /// Configures the settings.
        /// </summary>
        protected void ConfigureSettings()
        {
            // Existing entries keep their stored values; only a missing key is added with the
            // default shown.
            this.fullCodes = this.Settings.Items.GetSetting("FullCodes")
                ?? this.Settings.AddItem(new ConfigurationSetting("FullCodes", bool.TrueString));
            this.fullCodes.Widget = UI.Widgets.RadioButton;
            this.fullCodes.SetUnserializedProperties(UI.Widgets.RadioButton, new EmptyValidator<bool>());

            // Built with 0 and Int32.MaxValue as bounds, so zero truncation is within its range.
            var truncValidator = new VirtualRangeValidator<int>(0, Int32.MaxValue, 1);
            this.truncation = this.Settings.Items.GetSetting("Truncation")
                ?? this.Settings.AddItem(new ConfigurationSetting("Truncation", "3"));

            this.truncation.SetUnserializedProperties(UI.Widgets.NumericUpDown, truncValidator);

            var avgsValidator = new VirtualRangeValidator<int>(1, Int32.MaxValue, 1);
            this.averagingIterations = this.Settings.Items.GetSetting("AveragingIterations")
                ?? this.Settings.AddItem(new ConfigurationSetting("AveragingIterations", "10"));

            this.averagingIterations.SetUnserializedProperties(UI.Widgets.NumericUpDown, avgsValidator);

            this.trimZeros = this.Settings.Items.GetSetting("TrimLeadingAndTrailingZeros")
                ?? this.Settings.AddItem(new ConfigurationSetting("TrimLeadingAndTrailingZeros", bool.FalseString));
            this.trimZeros.Widget = UI.Widgets.RadioButton;
            this.trimZeros.SetUnserializedProperties(UI.Widgets.RadioButton, new EmptyValidator<bool>());

            // Runs last, so that every entry field is bound before the UI configuration runs.
            this.ConfigureUISettings();
        }

        /// <summary>
        /// Rebinds every field and its widget and validator after the collection reports an update.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs e)
        {
            this.ConfigureSettings();
        }
    }
}
