namespace DortaTor.Csa.Evaluation.Analyzers.Extensions
{
    using System;
    using DortaTor.Csa.Analysis;
    using DortaTor.Csa.Analysis.Enumerations;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Extensions for processing signal data.
    /// </summary>
    public static class SignalProcessingExtensions
    {
        /// <summary>
        /// Performs windowing on the input samples.
        /// </summary>
        /// <param name="inputSamples">The input samples.</param>
        /// <param name="length">The length.</param>
        /// <param name="isComplex">if set to <c>true</c> [is complex].</param>
        /// <param name="window">The window.</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputSamples"/> is null.</exception>
        [Obsolete("Window methods can now be performed using the Analysis.Fft library")]
        public static void PerformWindowing(
            this double[] inputSamples,
            int length,
            bool isComplex,
            SignalWindowingMode window)
        {
            inputSamples.PerformWindowing(length, isComplex, window, false);
        }

        /// <summary>
        /// Performs windowing on the input samples.
        /// </summary>
        /// <param name="inputSamples">The input samples.</param>
        /// <param name="length">The length.</param>
        /// <param name="isComplex">if set to <c>true</c> [is complex].</param>
        /// <param name="window">The window.</param>
        /// <param name="cgScaled">If set to <c>true</c> [coherent gain scaled].</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputSamples"/> is null.</exception>
        [Obsolete("Window methods can now be performed using the Analysis.Fft library")]
        public static void PerformWindowing(
            this double[] inputSamples,
            int length,
            bool isComplex,
            SignalWindowingMode window,
            bool cgScaled)
        {
            inputSamples.AssertNotNull(nameof(inputSamples));
            window.AssertNotNull(nameof(window));

            // With no window selected the samples stay as they are, and ApplyWindow is not called.
            if (window == SignalWindowingMode.None)
            {
                return;
            }

            SignalProcessing.ApplyWindow(inputSamples, isComplex, length, window, cgScaled);
        }

        /// <summary>
        /// Eliminates the DC offset.
        /// </summary>
        /// <param name="inputSamples">The input samples.</param>
        /// <param name="length">The length.</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputSamples"/> is null.</exception>
        public static void EliminateDCOffset(this double[] inputSamples, int length)
        {
            inputSamples.AssertNotNull(nameof(inputSamples));

            // Only the first length samples are averaged and shifted. Samples past length are left
            // unchanged.
            length.AssertInRange(0, inputSamples.Length, nameof(length));

            var avgSample = 0.0;

            for (var i = 0; i < length; i++)
            {
                avgSample += inputSamples[i];
            }

            avgSample /= length;

            // The mean is subtracted only after the full sum is taken, so every sample loses the
            // same value.
            for (var i = 0; i < length; i++)
            {
                inputSamples[i] -= avgSample;
            }
        }

        /// <summary>
        /// Normalizes the data for conversion to volts.
        /// </summary>
        /// <param name="inputSamples">The input samples.</param>
        /// <param name="length">The length.</param>
        /// <param name="resolution">The resolution.</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputSamples"/> is null.</exception>
        public static void Normalize(this double[] inputSamples, int length, int resolution)
        {
            inputSamples.AssertNotNull(nameof(inputSamples));

            // Divides by 2^(resolution-1). For resolution 16, full-scale code 32768 maps to 1.0.
            var scaleFactor = 1 / Math.Pow(2, resolution - 1);

            for (var i = 0; i < length; i++)
            {
                inputSamples[i] *= scaleFactor;
            }
        }

        /// <summary>
        /// Complex data swap.
        /// </summary>
        /// <param name="inputSamples">The input samples.</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputSamples"/> is null.</exception>
        public static void ComplexDataSwap(this double[] inputSamples)
        {
            inputSamples.AssertNotNull(nameof(inputSamples));

            // Rounding up makes an odd-length array advance by the larger half. For example,
            // length 7 gives 4.
            var midPoint = Convert.ToInt32(Math.Ceiling(inputSamples.Length / (decimal)2));

            MathFunctions.Advance(inputSamples, midPoint);
        }
    }
}
