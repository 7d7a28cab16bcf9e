using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// Static helpers over amplitude spectra. Indices wrap around the array, so a band may run past
    /// either end.
    /// </summary>
    public class SpectralAnalysis
    {
        /// <summary>
        /// Returns the log10 of raw; multiplied by 10. To apply to a power factor (like dB).
        /// </summary>
        /// <param name="raw"></param>
        /// <returns></returns>
        public static double dB(double raw)
        {
            // Takes a power ratio: 100 gives 20. Zero gives negative infinity and a negative input
            // gives NaN.
            return 10 * Math.Log10(raw);
        }

        /// <summary>
        /// Returns the sum of all of the array.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static double ArraySum(double[] array)
        {
            // An empty array sums to 0.
            double sum = 0;
            for (int j = 0; j < array.Length; j++)
            {
                sum += array[j];
            }
            return sum;
        }

        /// <summary>
        /// Wraps around an array. Isn't that clever? Using this function to access an array's value is like a circular buffer!
        /// </summary>
        /// <param name="index"></param>
        /// <param name="arrayLength"></param>
        /// <returns></returns>
        public static int ArrayWrap(
            int index,
            int arrayLength)
        {
            // Each loop step moves the index by one length, so cost grows with distance.
            // arrayLength must be positive: at zero, any index makes a loop spin forever. Example:
            // -1 with length 8 gives 7, and 17 gives 1.
            while (index < 0)
            {
                index += arrayLength;
            }

            while (index >= arrayLength)
            {
                index -= arrayLength;
            }

            return index;
        }

        public static bool IsClose(
            int indexA,
            int indexB,
            int delta,
            int arrayLength)
        {
            // Both indices are wrapped and then compared directly, so the result is true when |A -
            // B| <= delta. The distance does not wrap: index 0 and index length-1 count as
            // length-1 apart.
            indexA = ArrayWrap(indexA, arrayLength);
            indexB = ArrayWrap(indexB, arrayLength);

            return
                delta >= indexA - indexB &&
                !(delta < indexB - indexA);
        }

        /// <summary>
        /// Zeroes every bin in each spur's range in place and records the original values. Bins
        /// already at zero are skipped, so overlapping spurs record a bin only once. Pass the
        /// result to RestoreBins to undo.
        /// </summary>
        public static List<Tuple<int, double>> SilenceBins(ISpur[] spurArray, double[] amplitudeSpectrum)
        {
            List<Tuple<int, double>> silencedBins = new List<Tuple<int, double>>();
            foreach (ISpur spur in spurArray)
            {
                for (int i = spur.LeftBin; i <= spur.RightBin; ++i)
                {
                    int k = SpectralAnalysis.ArrayWrap(i, amplitudeSpectrum.Length);
                    if (0.0 != amplitudeSpectrum[k])
                    {
                        silencedBins.Add(new Tuple<int, double>(k, amplitudeSpectrum[k]));
                        amplitudeSpectrum[k] = 0.0;
                    }
                }
            }

            return silencedBins;
        }

        /// <summary>
        /// Writes every recorded value back. The count covers only bins that were still zero, so
        /// bins rewritten in the meantime are not counted, though they are still overwritten.
        /// </summary>
        public static int RestoreBins(List<Tuple<int, double>> silencedBins, double[] amplitudeSpectrum)
        {
            int restoredBins = 0;
            foreach (Tuple<int, double> bin in silencedBins)
            {
                if (0.0 == amplitudeSpectrum[bin.Item1])
                {
                    ++restoredBins;
                }
                amplitudeSpectrum[bin.Item1] = bin.Item2;
            }

            return restoredBins;
        }

        /// <summary>
        /// This function is exceptionally performance-heavy. You should only use it for very infrequent, intensive operations, or
        /// for short spectrums.
        /// </summary>
        /// <param name="fftAnalysis"></param>
        /// <param name="exclude"></param>
        /// <returns></returns>
        public static int IndexOfMaxExcept(IFFTAnalysisWrapper fftAnalysis, ISpur[] exclude)
        {
            // The shared spectrum is changed in place until RestoreBins runs. Anything reading it
            // during the max search sees the excluded bins as zero.
            List<Tuple<int, double>> silencedBins = SpectralAnalysis.SilenceBins(exclude, fftAnalysis.AmplitudeSpectrum);

            int maxValueIndex = SpectralAnalysis.IndexOfMaxValue(fftAnalysis.AmplitudeSpectrum, fftAnalysis.SpectrumIterator);

            SpectralAnalysis.RestoreBins(silencedBins, fftAnalysis.AmplitudeSpectrum);

            return maxValueIndex;
        }

        /// <summary>
        /// Returns how many leading elements must be summed to reach the threshold. [1,2,3] with
        /// threshold 3 gives 2. A threshold &lt;= 0 gives 0, and one never reached gives Length.
        /// </summary>
        public static int ArrayInverseCumulativeFunction(double[] array, double accumulationThreshold)
        {
            double accumulation = 0;
            int location = 0;
            while (accumulation < accumulationThreshold &&
                location < array.Length)
            {
                accumulation += array[location++];
            }
            return location;
        }

        /// <summary>
        /// Returns the bin in the array with the greatest value.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="iterator"></param>
        /// <returns></returns>
        public static int IndexOfMaxValue(
            double[] array,
            IEnumerable<int> iterator)
        {
            // Besides the empty case, the maximum starts at 0, so if every visited value is <= 0
            // the result is still 0. On ties the first visited index wins.
            if (array.Length == 0)
            {
                return 0;
            }

            double maxValue = 0;
            int maxValueIndex = 0;

            foreach (int i in iterator)
            {
                if (array[i] > maxValue)
                {
                    maxValue = array[i];
                    maxValueIndex = i;
                }
            }

            return maxValueIndex;
        }

        /// <summary>
        /// Sets all of the values between leftBin and rightBin to zero. Returns the sum of the data that was canceled out.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="leftBin"></param>
        /// <param name="rightBin"></param>
        /// <returns></returns>
        public static double SilenceBins(
            double[] array,
            int leftBin,
            int rightBin)
        {
            // Indices wrap, so leftBin may be negative or rightBin past the end.
            double sum = 0;
            for (int j = leftBin; j <= rightBin; ++j)
            {
                sum += array[SpectralAnalysis.ArrayWrap(j, array.Length)];
                array[SpectralAnalysis.ArrayWrap(j, array.Length)] = 0;
            }

            return sum;
        }

        /// <summary>
        /// Return the index of the array containing the first valley to the left of centerBin, and the index
        /// of the arrat containing the first valley to the right of centerBin.
        /// </summary>
        /// <param name="amplitudeSpectrum"></param>
        /// <param name="centerBin"></param>
        /// <param name="leftBound"></param>
        /// <param name="rightBound"></param>
        public static void ConeAroundBin(
            double[] amplitudeSpectrum,
            int centerBin,
            out int leftBound,
            out int rightBound)
        {
            int length = amplitudeSpectrum.Length;

            // Walks outward while values strictly fall. Each bound stops on the first bin that is
            // not lower than its neighbour, one step past the valley. Bounds are not wrapped and
            // may be negative or >= length.
            double lastValue = amplitudeSpectrum[centerBin];
            leftBound = centerBin - 1;
            double thisValue = amplitudeSpectrum[SpectralAnalysis.ArrayWrap(leftBound, length)];

            while (thisValue < lastValue)
            {
                leftBound--;
                lastValue = thisValue;
                thisValue = amplitudeSpectrum[SpectralAnalysis.ArrayWrap(leftBound, length)];
            }

            lastValue = amplitudeSpectrum[centerBin];
            rightBound = centerBin + 1;
            thisValue = amplitudeSpectrum[SpectralAnalysis.ArrayWrap(rightBound, length)];

            while (thisValue < lastValue)
            {
                rightBound++;
                lastValue = thisValue;
                thisValue = amplitudeSpectrum[SpectralAnalysis.ArrayWrap(rightBound, length)];
            }
        }

        /// <summary>
        /// First sum all of the data from leftBound to rightBound.
        /// Then subtract from them ( rightBound + 1 - leftBound ) * average
        /// </summary>
        /// <param name="amplitudeSpectrum"></param>
        /// <param name="centerBin"></param>
        /// <param name="leftBound"></param>
        /// <param name="rightBound"></param>
        /// <param name="avgBinNoise"></param>
        /// <returns></returns>
        public static double SumBinsAndSubtractNoise(
            System.Collections.ObjectModel.ReadOnlyCollection<double> amplitudeSpectrum,
            int centerBin,
            int leftBound,
            int rightBound,
            double avgBinNoise)
        {
            double sum = 0;

            for (int j = leftBound; j <= rightBound; ++j)
            {
                sum += amplitudeSpectrum[SpectralAnalysis.ArrayWrap(j, amplitudeSpectrum.Count)];
            }

            // Example: bounds 10..14 give 5 bins; at avgBinNoise 0.2 the handicap is 1.0, so a sum
            // of 3 becomes 2. If noise would use up the whole sum, the center bin alone is
            // returned. centerBin is not wrapped.
            double noiseHandicap = (rightBound + 1 - leftBound) * avgBinNoise;

            if (sum > noiseHandicap)
            {
                sum -= noiseHandicap;
            }
            else
            {
                sum = amplitudeSpectrum[centerBin];
            }


            return sum;
        }

        public static int FrequencyToBinLocation(int amplitudeSpectrumLength, double frequency, double sampleRate)
        {
            // Rounds to the nearest bin, with halves rounding up. Length 1024, 1000 Hz at 8000 Hz
            // gives 128.
            return (int)(0.5 + (amplitudeSpectrumLength * frequency / sampleRate));
        }

        public static double BinLocationToFrequency(int amplitudeSpectrumLength, int binLocation, double sampleRate)
        {
            // Inverse of the above, with no rounding, so a round trip may shift the frequency by
            // up to half a bin.
            return (binLocation * sampleRate) / amplitudeSpectrumLength;
        }

        public static void OccupiedBandwidth(
            double[] amplitudeSpectrum,
            out int leftBound,
            out int rightBound,
            double occupiedAmplitudePercentage = 0.99)
        {
            // Trims (1 - p)/2 of the total amplitude from each side; 0.99 gives 0.5% on each side.
            // The bounds are element counts from ArrayInverseCumulativeFunction.
            double totalAmplitude = ArraySum(amplitudeSpectrum);
            double leftThreshold = totalAmplitude * (1 - occupiedAmplitudePercentage) / 2;
            double rightThreshold = totalAmplitude * (1 + occupiedAmplitudePercentage) / 2;

            leftBound = ArrayInverseCumulativeFunction(amplitudeSpectrum, leftThreshold);
            rightBound = ArrayInverseCumulativeFunction(amplitudeSpectrum, rightThreshold);
        }
    }
}
