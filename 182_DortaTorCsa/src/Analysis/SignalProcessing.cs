using System;
using System.Collections.Generic;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
    /// <summary>
    /// Static helpers for histograms, window coefficients and transition noise. Window arrays are
    /// cached in StoredWindows and shared by all callers.
    /// </summary>
    internal static class SignalProcessing
    {
        /// <summary>
        /// Allocates maxBins bins, fills them, then shrinks the array to the bin count actually
        /// used. For example, min 0, max 3 and maxBins 10 give 4 bins of width 1.
        /// </summary>
        public static double[] Histogram(IEnumerable<double> sampleData, int maxBins, double min, double max, out double increment)
        {
            ValidationExtensions.AssertGreaterThan(maxBins, 0, "maxBins");
            double[] result = ArrayExtensions.AllocateLargeArray<double>(maxBins);

            // forceFloat is false here, so an integer range narrower than maxBins gets unit-width
            // bins and fewer of them.
            int resultUsed = Histogram(sampleData, result, min, max, false, out increment);
            if (resultUsed != result.Length)
                ArrayExtensions.ResizeLarge(ref result, resultUsed);
            return result;
        }

        /// <summary>
        /// Adds counts into histData without clearing it, so repeated calls accumulate. Returns the
        /// number of bins used, which never exceeds histData.Length.
        /// </summary>
        public static int Histogram(IEnumerable<double> sampleData, double[] histData, double min, double max, bool forceFloat, out double increment)
        {
            ValidationExtensions.AssertNotNull(sampleData, "sampleData");
            ValidationExtensions.AssertNotNull(histData, "histData");
            ValidationExtensions.AssertGreaterThan(histData.Length, 0, "histData.Length");
            // Bin width depends on the range. For a fractional range it is range/(bins-1), so max
            // lands in the last bin: min 0, max 2.5 and 6 bins give width 0.5. For an integer
            // range of at least the bin count it is (range+1)/bins: range 99 with 10 bins gives
            // width 10.
            double range = max - min;
            int numOfBins = histData.Length; //Maximum number of bin is equal to maxBins since when increment==1, we'll have maxBin bins

            // min equal to max is allowed; with the integer path it yields a single bin of width
            // 1.
            if (min > max)
                throw new ArgumentException("The min value must be less than the max.", "min");

            //Check if it is needed to calculate floating increment (forced by user or needed by max-min)
            if (forceFloat || Math.Abs(range % 1) > Double.Epsilon * 100)
                increment = range / (numOfBins - 1);
            else
            {
                //Ok, so range is a integer, can we use a integer bin size or do we want fractionals with the same number of bins (as opposed to less bins with a = 1)? 
                if (range >= numOfBins)
                    increment = (range + 1) / numOfBins;
                else
                {
                    // An integer range smaller than the bin count uses one bin per integer value.
                    // For example, range 3 with 10 bins gives 4 bins.
                    numOfBins = (int)range + 1;
                    increment = 1;
                }
            }

            int idx;
            foreach (double data in sampleData)
            {
                // Values outside [min, max] are skipped; both ends are inclusive.
                if (!(data < min || data > max))
                {
                    //this is implicitly "int rounding goes down when casting double to int"
                    idx = (int)Math.Floor((data - min) / increment);
                    // Guards against floating rounding pushing an index to numOfBins or below
                    // zero.
                    if (idx >= 0 && idx < numOfBins)
                        ++histData[idx];
                }
            }
            return numOfBins;
        }


        /// <summary>
        /// Returns an array with length set to length with the coeffitients calculated for a the approprate window function wndType.
        /// </summary>
        public static double[] GetWindowArray(long length, SignalWindowingMode wndType)
        {
            //Just call the next function with false since user is not specifing scaling.
            return GetWindowArray(length, wndType, false);
        }

        /// <summary>
        /// Returns an array with length set to length with the coeffitients calculated for a the approprate window function wndType.
        /// Use scaled to indicate if I want the scaled window or the orignal one.
        /// If user selects the BH7CGScaled mode will always normalize and scaled will be irrelevant. Don't KNOW why would anyone use that windowing.
        /// </summary>
        /// <param name="length">The length of the window.</param>
        /// <param name="wndType">The windowning mode you want.</param>
        /// <param name="scaled">If true will compute the scaled version, this is with the division of the data samples by the coherint gain.</param>
        public static double[] GetWindowArray(long length, SignalWindowingMode wndType, bool scaled)
        {
            // Zero or negative length returns an empty array rather than throwing.
            if (length <= 0)
                return new double[0];

            if ((wndType == SignalWindowingMode.BH7))
                return GetBH7Window(length, scaled);
           
            // BH7CGScaled always scales by coherent gain, whatever scaled says.
            if ((wndType == SignalWindowingMode.BH7CGScaled))
                return GetBH7Window(length, true);
           
            if (wndType == SignalWindowingMode.Hann)
            {
                // Hann has only an unscaled form; asking for the scaled one throws.
                if (scaled)
                    throw new NotImplementedException("Not implemented for Hanning window!");

                return GetHanningWindowArray(length);
            }
            // Unscaled BH4 uses the legacy form with its fixed gain. Scaled BH4 divides by
            // coherent gain.
            if (wndType == SignalWindowingMode.BH4)
            {
                //Using unscaled legacy BH4 mode.
                if (!scaled)
                    return GetBH4WindowArrayLegacy(length);
                else
                    return GetBH4Window(length, scaled);
            }
            //Defaults to None
            return GetRectangleWindow(length);
        }
    
        /// <summary>
        /// When I have the data I want the windowning affects, this modifies the supplied data array with the windowing scalars.
        /// </summary>
        /// <param name="data">The data will be multiplied by the calculated Window coeffitients.</param>
        /// <param name="isComplex">True when interleaved complex data (R + j:I),if false will assume Real data.</param>
        /// <param name="length">The number of "items" in data to be windowed, complex is 2.</param>
        /// <param name="windowMode">The windowing function to use.</param>
        public static void ApplyWindow(double[] data, bool isComplex, long length, SignalWindowingMode windowMode)
        {
            //Just call the next function with false since user is not specifing scaling.
            ApplyWindow(data, isComplex, length, windowMode, false);
        }

        /// <summary>
        /// When I have the data I want the windowning affects, this modifies the supplied data array with the windowing scalars.
        /// Use scaled to indicate if I want the scaled window or the orignal one.
        /// If user selects the BH7CGScaled mode will always normalize and scaled will be irrelevant. Don't KNOW why would anyone use that windowing.
        /// </summary>
        /// <param name="data">The data will be multiplied by the calculated Window coeffitients.</param>
        /// <param name="isComplex">True when interleaved complex data (R + j:I),if false will assume Real data.</param>
        /// <param name="length">The number of "items" in data to be windowed, complex is 2.</param>
        /// <param name="windowMode">The windowing function to use.</param>
        /// <param name="scaled">If true will compute the scaled version, this is with the division of the data samples by the coherint gain.</param>
        public static void ApplyWindow(double[] data, bool isComplex, long length, SignalWindowingMode windowMode, bool scaled)
        {
            // Multiplies data in place. For complex data, length counts doubles, twice the number
            // of samples.
            double[] window = null;
            ValidationExtensions.AssertNotNull(data, "data");
            // length may be less than data.Length; only the first length doubles are windowed.
            ValidationExtensions.AssertInRange(length, 0L, data.Length, "length");

            //No windowing requested
            if (windowMode == SignalWindowingMode.None)
                return;

            if (isComplex)
            {
                // Interleaved complex data needs pairs, so an odd length is rejected.
                if (length % 2 != 0)
                    throw new ArgumentException("Expected length to be a multiple of 2 when isComplex==true", "length");

                //Complex* The windowning to apply will be 1/2 of the length
                length /= 2;
            }

            //Check if we have a window with the required length available.
            Tuple<SignalWindowingMode, bool> key = new Tuple<SignalWindowingMode, bool>(windowMode, windowMode == SignalWindowingMode.BH7CGScaled ? true : scaled);

            // The cache is shared across threads. Its key holds only mode and scaling, not length.
            lock (StoredWindows)
            {
                if (!StoredWindows.TryGetValue(key, out window))
                {
                    window = SignalProcessing.GetWindowArray(length, windowMode, scaled);
                    StoredWindows[key] = window;
                }
            }
          
            // A cached window of another length is rebuilt and replaces the entry, so alternating
            // lengths rebuild each time.
            if (window.Length != length)
            {
                window = SignalProcessing.GetWindowArray(length, windowMode, scaled);
                lock (StoredWindows)
                {
                    StoredWindows[key] = window;
                }
            }

            //OK Whatever type of data it is, windown has same dimensions
            if (isComplex)
            {
                // Each coefficient multiplies both the real part at j and the imaginary part at
                // j+1.
                int j = 0;
                for (int i = 0; i < length; ++i)
                {
                    //Multiple each data item by the window coeffitient. Complex data int complex component
                    data[j++] *= window[i];
                    data[j] *= window[i];
                    j++;
                }
            }
            else
            {
                //Real
                for (int i = 0; i < length; ++i)
                    data[i] *= window[i];
            }
        }
      
        /// <summary>
        /// Equivalent noise bandwidth in bins for each window. Modes without an entry, such as
        /// Hamming or FlatTop, throw NotSupportedException.
        /// </summary>
        public static double GetNoiseBandwidth(SignalWindowingMode windowingMode)
        {
            switch (windowingMode)
            {
                case SignalWindowingMode.BH4:
                    return 2.004353;
                case SignalWindowingMode.BH7:
                case SignalWindowingMode.BH7CGScaled:
                    return 2.631905;
                case SignalWindowingMode.Hann:
                    return 1.5;
                case SignalWindowingMode.None:
                    return 1;
                default:
                    throw new System.NotSupportedException(string.Format("No ENBW defined for {0}", windowingMode));
            }
        }

        /// <summary>
        /// BH4 window. (Blackman Harris 4)Unscaled.
        /// Current implemetation do scale the the window so the integration of the window is 1.
        /// Mainain this for legacy. 
        /// Is Uses by old ACE code.
        /// </summary>
        public static double[] GetBH4WindowArrayLegacy(long length)
        {
            // Periodic window: the angle steps by 2π/length, so the last sample stops one step
            // short of 2π.
            double[] wndArray = null;
            double A0 = (0.35875);
            double A1 = (0.48829);
            double A2 = (0.14128);
            double A3 = (0.01168);
            // Fixed gain applied to every legacy BH4 coefficient.
            double Amax = 1.96888618705858;

            //angle increment for each step
            double angleStep = 2 * Math.PI / length;
            double angle = 0;

            wndArray = ArrayExtensions.AllocateLargeArray(wndArray, length);
            for (long i = 0; i < length; i++)
            {
                wndArray[i] = (A0 - A1 * Math.Cos(angle) + A2 * Math.Cos(2 * angle) - A3 * Math.Cos(3 * angle)) * Amax;
                angle += angleStep;
            }

            return wndArray;
        }

        /// <summary>
        /// Returns the unscaled BH7 window with its coherent gain (mean value) and RMS value.
        /// </summary>
        public static double[] GetBH7WindowArray(long length, out double cg, out double rms)
        {
            //Max length, because array indexer takes int.
            ValidationExtensions.AssertInRange(length, 0L, int.MaxValue, "length");
            double[] wndArray = null;

            double A0 = (0.27105140069342);
            double A1 = (0.43329793923448);
            double A2 = (0.21812299954311);
            double A3 = (0.06592544638803);
            double A4 = (0.01081174209837);
            double A5 = (0.00077658482522);
            double A6 = (0.00001388721735);

            //angle increment for each step
            double angleStep = 2 * Math.PI / length;
            double angle = 0;

            wndArray = ArrayExtensions.AllocateLargeArray(wndArray, length);
            cg = 0.0;
            rms = 0.0;
            for (long i = 0; i < length; i++)
            {
                wndArray[i] = A0 - A1 * Math.Cos(angle) + A2 * Math.Cos(2 * angle) - A3 * Math.Cos(3 * angle)
                        + A4 * Math.Cos(4 * angle) - A5 * Math.Cos(5 * angle) + A6 * Math.Cos(6 * angle);

                rms += wndArray[i] * wndArray[i];
                cg += wndArray[i];
                angle += angleStep;
            }
            // cg and rms are averages over all length samples.
            rms = Math.Sqrt(rms / length);
            cg /= length;
            return wndArray;
        }

        /// <summary>
        /// This will return an unscaled BH4 window together with its coherent gain (CG) and RMS value.
        /// </summary>
        public static double[] GetBH4WindowArray(long length, out double cg, out double rms)
        {
            //Max length, because array indexer takes int.
            ValidationExtensions.AssertInRange(length, 0L, Int32.MaxValue, "length");

            double[] wndArray = null;
            double A0 = (0.35875);
            double A1 = (0.48829);
            double A2 = (0.14128);
            double A3 = (0.01168);

            //angle increment for each step
            double angleStep = 2 * Math.PI / length;
            double angle = 0;

            wndArray = ArrayExtensions.AllocateLargeArray(wndArray, length);
            cg = 0.0;
            rms = 0.0;
            for (long i = 0; i < length; i++)
            {
                wndArray[i] = (A0 - A1 * Math.Cos(angle) + A2 * Math.Cos(2 * angle) - A3 * Math.Cos(3 * angle));
                rms += wndArray[i] * wndArray[i];
                cg += wndArray[i];
                angle += angleStep;
            }
            rms = Math.Sqrt(rms / length);
            cg /= length;
            return wndArray;
        }

        /// <summary>
        /// Transition noise is the RMS of each sample's deviation from the data mean.
        /// </summary>
        public static double CalcTransitionNoise(double[] data)
        {
            double avg = 0.0;
            avg = DortaTor.Csa.Numerics.MathFunctions.Avg(data);
            return DortaTor.Csa.Numerics.MathFunctions.CalculateRMS(DortaTor.Csa.Numerics.MathFunctions.DiffConst(data, avg));
        }

        /// <summary>
        /// Same as above, but uses the mean supplied by the caller.
        /// </summary>
        public static double CalcTransitionNoise(IEnumerable<double> data, double avg)
        {
            return DortaTor.Csa.Numerics.MathFunctions.CalculateRMS(DortaTor.Csa.Numerics.MathFunctions.DiffConst(data, avg));
        }

        private static double[] GetHanningWindowArray(long length)
        {
            double[] wndArray = null;
            double cosStep = 2 * Math.PI / length;
            // Every Hann coefficient is divided by this fixed gain.
            double gain = 1.2247455334017874;

            wndArray = ArrayExtensions.AllocateLargeArray(wndArray, length);
            for (long i = 0; i < length; i++)
            {
                wndArray[i] = (1 - Math.Cos(cosStep * i)) / gain;
            }
            return wndArray;
        }

        private static double[] GetRectangleWindow(long length)
        {
            // Rectangle window: all ones, so data is left unchanged.
            double[] wndArray = DortaTor.Csa.Numerics.ArrayExtensions.AllocateLargeArray<double>(null, length);
            DortaTor.Csa.Numerics.ArrayExtensions.Fill(wndArray, 1.0, 0);
            return wndArray;
        }

        private static double[] GetBH7Window(long length, bool scaled = false)
        {
            double cg;
            double rms;
            double[] window = GetBH7WindowArray(length, out cg, out rms);
            // Scaled divides by cg so the window mean becomes 1. Otherwise it divides by rms so
            // the window RMS becomes 1.
            double normConst = scaled ? cg : rms;
            for (long i = 0; i < length; i++)
            {
                window[i] /= normConst;
            }
            return window;
        }

        private static double[] GetBH4Window(long length, bool scaled = false)
        {
            double cg;
            double rms;
            double[] window = GetBH4WindowArray(length, out cg, out rms);
            double normConst = scaled ? cg : rms;
            for (long i = 0; i < length; i++)
            {
                window[i] /= normConst;
            }
            return window;
        }

        /// <summary>
        /// Holds one window per mode and scaling. Guarded by locking on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<Tuple<SignalWindowingMode, bool>, double[]> StoredWindows = new Dictionary<Tuple<SignalWindowingMode, bool>, double[]>();
    }
}
