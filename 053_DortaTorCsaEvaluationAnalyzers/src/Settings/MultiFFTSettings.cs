namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Numerics;
    using System;
    using DortaTor.Csa.Classes;

    /// <summary>
    /// Settings for Multi FFT analysis.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Analyzers.Settings.FFTSettings" />
    public class MultiFFTSettings : FFTSettings
    {
        private ConfigurationSetting referenceChannel;
        private ConfigurationSetting phaseUnits;

        /// <inheritdoc />
        public MultiFFTSettings()
            : base("MultiFFTSettings")
        {
        }

        /// <summary>
        /// Gets or sets the phase units.
        /// </summary>
        /// <value>
        /// The phase units.
        /// </value>
        public Units PhaseDifferenceUnits
        {
            get
            {
                // The stored value is parsed as a Units name written in "G" format by the setter.
                var value = Units.Degrees;
                Enum.TryParse(this.phaseUnits.Value, out value);
                return value;
            }

            set
            {
                this.phaseUnits.Value = value.ToString("G");
            }
        }

        /// <summary>
        /// Gets or sets the reference channel.
        /// </summary>
        /// <value>
        /// The reference channel.
        /// </value>
        public string ReferenceChannel
        {
            get
            {
                // This reads the stored setting value without a fallback, so it returns whatever
                // the setting holds.
                return this.referenceChannel.Value;
            }

            set
            {
                this.referenceChannel.Value = value;
            }
        }
    }
}
