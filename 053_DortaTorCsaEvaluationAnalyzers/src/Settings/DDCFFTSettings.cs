namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
    using DortaTor.Csa.Settings;
    using System;

    /// <summary>
    /// Configuration settings for FFT analysis with digital down conversion.
    /// </summary>
    [Obsolete("The contents of this class have been merged back into the FFTSettings class", false)]
    public class DDCFFTSettings : FFTSettings, IDDCFFTSettings
    {
        /// <summary>
        /// Set only by ConfigureSettings; the IsDDCOn getter and setter depend on that having run
        /// first.
        /// </summary>
        private ConfigurationSetting isDDCOn;

        /// <summary>
        /// Initializes a new instance of the <see cref="DDCFFTSettings"/> class.
        /// </summary>
        public DDCFFTSettings()
            : base("DDCFFTSettings")
        {
        }

        /// <summary>
        /// Gets the ADC clock frequency.
        /// </summary>
        public double AdcClockFrequency { get; set; }

        /// <summary>
        /// Gets the NCO frequency.
        /// </summary>
        /// <value>The NCO frequency.</value>
        public double NcoFrequency { get; set; }

        /// <summary>
        /// Gets the chip decimation ratio.
        /// </summary>
        /// <value>The chip decimation ratio.</value>
        public int ChipDecimationRatio { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is complex to real.
        /// </summary>
        /// <value><c>true</c> if this instance is complex to real; otherwise, <c>false</c>.</value>
        public bool IsComplexToReal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is DDC on.
        /// </summary>
        /// <value><c>true</c> if this instance is DDC on; otherwise, <c>false</c>.</value>
        public bool IsDDCOn
        {
            get
            {
                bool isDDC = false;
                // An empty or unparsable value reads as false, even though a newly created setting
                // defaults to true.
                bool.TryParse(this.isDDCOn.Value, out isDDC);
                return isDDC;
            }

            set => this.isDDCOn.Value = value.ToString();
        }

        /// <inheritdoc />
        protected override void ConfigureSettings()
        {
            // The base settings are configured first so this.Settings exists before the DDC item
            // is looked up or added.
            base.ConfigureSettings();

            // A saved value is kept; a newly added setting defaults to DDC on.
            this.isDDCOn = this.Settings.Items.GetSetting("IsDDCOn") ?? this.Settings.AddItem(new ConfigurationSetting("IsDDCOn", bool.TrueString));
        }
    }
}
