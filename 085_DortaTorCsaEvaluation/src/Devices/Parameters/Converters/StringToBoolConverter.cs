/*
 * Parses a text parameter into a bool for the target, and writes the bool back to the source as
 * text shaped like the last parsed string. ConvertTo stores the detected suffix, the place count
 * and whether parsing succeeded in instance fields. ConvertFrom reads that state, so it writes
 * nothing until a ConvertTo on the same instance has succeeded.
 */
using System;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class StringToBoolConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var valueString = sourceProvider.GetFirst<string>();

            // GetKmgInfo fills all three fields through out parameters, so they reflect the latest
            // text even when the parse below fails.
            valueString.GetKmgInfo(out this.detectedPrefix, out this.detectedSuffix, out this.detectedPlaces);
            // The plain TryParse<bool> is used here, and it is not given the detected suffix.
            this.canConvert = NumericStringExtensions.TryParse<bool>(valueString, out var value);
            if (this.canConvert)
            {
                targetConsumer.SetFirst(value);
            }
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            if (!this.canConvert)
            {
                return;
            }

            // A non-blank suffix selects ToKmgString with at least 3 places. Otherwise
            // bool.ToString is used, which gives "True" or "False".
            if (!string.IsNullOrWhiteSpace(this.detectedSuffix))
            {
                var valueString = targetProvider.GetFirst<bool>().ToKmgString(this.detectedSuffix, Math.Max(3, this.detectedPlaces));
                sourceConsumer.SetFirst(valueString);
            }
            else
            {
                var valueString = targetProvider.GetFirst<bool>().ToString();
                sourceConsumer.SetFirst(valueString);
            }
        }

        #endregion Protected Methods

        #region Private Fields

        /// <summary>
        /// This field starts false and is set again by every ConvertTo, so one failed parse stops
        /// ConvertFrom from writing.
        /// </summary>
        private bool canConvert;
        private string detectedSuffix = String.Empty;
        private string detectedPrefix = String.Empty;
        private Int32 detectedPlaces = 3;

        #endregion Private Fields
    }
}
