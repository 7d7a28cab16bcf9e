/*
 * Parses engineering-notation text into a short for the target, and formats the short back to text
 * for the source in the style of the last parsed string. ConvertTo stores the detected suffix, the
 * place count and the parse result in instance fields. ConvertFrom depends on that state, so it
 * must follow a successful ConvertTo on the same instance.
 */
using System;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class StringToShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var valueString = sourceProvider.GetFirst<string>();

            // The out parameters always overwrite these fields, even when the parse that follows
            // fails.
            valueString.GetKmgInfo(out this.detectedPrefix, out this.detectedSuffix, out this.detectedPlaces);
            this.canConvert = NumericStringExtensions.TryParseEngineeringNotation<short>(valueString, this.detectedSuffix, out var value);
            if (this.canConvert)
            {
                targetConsumer.SetFirst(value);
            }
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Until a ConvertTo succeeds this check leaves the source unwritten, because
            // canConvert starts false.
            if (!this.canConvert)
            {
                return;
            }

            // A non-blank suffix selects ToKmgString with at least 3 places. A detected count of 1
            // formats with 3, and a count of 5 formats with 5.
            if (!string.IsNullOrWhiteSpace(this.detectedSuffix))
            {
                var valueString = targetProvider.GetFirst<short>().ToKmgString(this.detectedSuffix, Math.Max(3, this.detectedPlaces));
                sourceConsumer.SetFirst(valueString);
            }
            else
            {
                var valueString = targetProvider.GetFirst<short>().ToString();
                sourceConsumer.SetFirst(valueString);
            }
        }

        #endregion Protected Methods

        #region Private Fields

        private bool canConvert;
        private string detectedSuffix = String.Empty;
        private string detectedPrefix = String.Empty;
        private Int32 detectedPlaces = 3;

        #endregion Private Fields
    }
}
