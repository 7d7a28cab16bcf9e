using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    ///     Device parameter converter from <see cref="System.String" /> to <see cref="System.Decimal" />.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Devices.Parameters.DeviceParameterConverter" />
    public sealed class StringToDecimalConverter : DeviceParameterConverter
    {
        #region Methods

        /// <summary>
        ///     Actual implementation of converting a parameter from one value representation to another.
        ///     Do not check for types of arguments - it had been checked in base class already.
        ///     This method called only if arguments are not <c>null</c>.
        /// </summary>
        /// <param name="sourceProvider">Source parameter provider.</param>
        /// <param name="targetConsumer">Target parameter consumer.</param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            string text = sourceProvider.GetFirst<string>();
            // The suffix and places detected here are kept in fields so ConvertFrom can write the
            // value back in the same notation.
            NumericStringExtensions.GetKmgInfo(text, out detectedPrefix, out detectedSuffix, out detectedPlaces);
            // The result is kept so ConvertFrom writes text back only after a successful parse; on
            // failure the target is left unchanged.
            canConvert = text.TryParseEngineeringNotation(detectedSuffix, out decimal converted);

            if (canConvert)
            {
                targetConsumer.SetFirst(converted);
            }
        }

        /// <summary>
        ///     Actual implementation of converting a parameter from one value representation to another.
        ///     Do not check for types of arguments - it had been checked in base class already.
        ///     This method called only if arguments are not <c>null</c>.
        /// </summary>
        /// <param name="targetProvider">Target parameter provider.</param>
        /// <param name="sourceConsumer">Source parameter consumer.</param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Uses the state left by the last ConvertTo on this instance; if ConvertTo has not
            // run, nothing is written.
            if (canConvert)
            {
                if (!string.IsNullOrWhiteSpace(detectedSuffix))
                {
                    // Never fewer than three places: detectedPlaces 1 gives 3, detectedPlaces 5
                    // gives 5.
                    string converted = targetProvider.GetFirst<decimal>().ToKmgString(detectedSuffix, Math.Max(3, detectedPlaces));
                    sourceConsumer.SetFirst(converted);
                }
                else
                {
                    // No suffix was detected, so plain decimal text is written.
                    string converted = targetProvider.GetFirst<decimal>().ToString();
                    sourceConsumer.SetFirst(converted);
                }
            }
        }

        #endregion

        #region Fields

        private bool canConvert = false;

        private string detectedSuffix = string.Empty;

        private string detectedPrefix = string.Empty;

        private int detectedPlaces = 3;

        #endregion
    }
}
