using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FFTAnalysis
{
    public class SpectralAnalysis
    {
        /// <summary>
        /// Power ratio to dB: 0.5 gives about -3.01 and zero gives negative infinity.
        /// </summary>
        public static double dB(double raw)
        {
            return 10.0 * Math.Log10(raw);
        }

        public static double ArraySum(double[] array)
        {
            double result = 0.0; ;
            for (int i = 0; i < array.Length; ++i)
                result += array[i];
            return result;
        }

        /// <summary>
        /// Wraps an index into [0, length); each loop runs once per length away, so large offsets
        /// cost time.
        /// </summary>
        public static int ArrayWrap(int index, int arrayLength)
        {
            while (index < 0)
                index += arrayLength;
            while (index >= arrayLength)
                index -= arrayLength;
            return index;
        }

        /// <summary>
        /// After wrapping, the distance is not taken around the array's end, so bins 0 and length-1
        /// are not close for small delta.
        /// </summary>
        public static bool IsClose(int indexA, int indexB, int delta, int arrayLength)
        {
            indexA = ArrayWrap(indexA, arrayLength);
            indexB = ArrayWrap(indexB, arrayLength);
            return (delta >= (indexA - indexB))
                && !(delta < (indexB - indexA));
        }

        /// <summary>
        /// Returns the count of elements needed to reach the threshold, one past the last index
        /// added; the array length if it is never reached.
        /// </summary>
        public static int ArrayInverseCumulativeFunction(double[] array, double accumulationThreshold)
        {
            double accumulation = 0.0;
            int result = 0;
            while (accumulation < accumulationThreshold && result < array.Length)
                accumulation += array[result++];
            return result;
        }

        /// <summary>
        /// Index of first maximum value
        /// </summary>
        public static int IndexOfMaxValue(double[] array, IEnumerable<int> iterator)
        {
            // Only bins in the iterator are checked; 0 is returned if the iterator yields no
            // larger value than negative infinity.
            if (0 == array.Length)
                return 0;
            double tempMax = double.NegativeInfinity;
            int result = 0;
            foreach (int o in iterator)
            {
                if (array[o] > tempMax)
                {
                    tempMax = array[o];
                    result = o;
                }
            }
            return result;
        }

        /// <summary>
        /// Zeroes the bins in place, inclusive and wrapped at the ends, and returns the power they
        /// held.
        /// </summary>
        public static double SilenceBins(double[] array, int leftBin, int rightBin)
        {
            double amp = 0.0;
            for (int i = leftBin; i <= rightBin; ++i)
            {
                amp += array[ArrayWrap(i, array.Length)];
                array[ArrayWrap(i, array.Length)] = 0.0;

            }
            return amp;
        }

        /// <summary>
        /// Always returns the immediate right/upper side of the noise floor or spur after finding the peak.
        /// E.g. Picking 134 as a starting point, if the value at 135 is lower then the value at 136 will be read.
        /// If the value at 136 is lower then the value at 137 will be read, etc. until it hits a climb in amplitude.
        /// Right is above all as is up and to the right in standard FFT plots.
        /// </summary>
        public static void ConeAroundBin(double[] amplitudeSpectrum, int centerBin, out int leftBound, out int rightBound)
        {
            int length = amplitudeSpectrum.Length;
            double value = amplitudeSpectrum[centerBin];

            leftBound = centerBin - 1;
            double valueAtIdx = amplitudeSpectrum[ArrayWrap(leftBound, length)];
            // Walks outward while values keep falling; stops at the first rise or flat, and that
            // bin is the bound itself.
            while (valueAtIdx < value)
            {
                --leftBound;
                value = valueAtIdx;
                valueAtIdx = amplitudeSpectrum[ArrayWrap(leftBound, length)];
            }

            value = amplitudeSpectrum[centerBin];
            rightBound = centerBin + 1;
            valueAtIdx = amplitudeSpectrum[ArrayWrap(rightBound, length)];
            while (valueAtIdx < value)
            {
                ++rightBound;
                value = valueAtIdx;
                valueAtIdx = amplitudeSpectrum[ArrayWrap(rightBound, length)];
            }
        }

        /// <summary>
        /// Subtracts the average bin noise (not total) from each bin and the sums them.
        /// </summary>
        public static double SumBinsAndSubtractNoise(ReadOnlyCollection<double> amplitudeSpectrum, int centerBin, int leftBound, int rightBound, double avgBinNoise)
        {
            double spurAmplitude = 0.0;
            for (int bin = leftBound; bin <= rightBound; ++bin)
            {
                spurAmplitude += amplitudeSpectrum[ArrayWrap(bin, amplitudeSpectrum.Count)];
            }
            // With an 11-bin cone and average noise 0.01, 0.11 is subtracted.
            double noiseFloor = (rightBound + 1 - leftBound) * avgBinNoise;
            // If the noise would take the sum to zero or below, the center bin alone is used so
            // the result stays positive.
            if (spurAmplitude > noiseFloor)
                spurAmplitude -= noiseFloor;
            else
                spurAmplitude = amplitudeSpectrum[centerBin];

            return spurAmplitude;
        }


        public static int FrequencyToBinLocation(int amplitudeSpectrumLength, double frequency, double sampleRate)
        {
            // Rounds to the nearest bin: length 1024, f = 10, Fs = 100 gives bin 102.4 + 0.5,
            // which is 102.
            return (int)(0.50 + (amplitudeSpectrumLength * frequency / sampleRate));
        }

        public static double BinLocationToFrequency(int amplitudeSpectrumLength, int binLocation, double sampleRate)
        {
            return ((binLocation + 0) * sampleRate / amplitudeSpectrumLength);
        }

        //http://w140.com/tekwiki/wiki/Measuring_Bandwidth
        //http://w140.com/tekwiki/images/7/75/Subrs.m
        public static void OccupiedBandwidth(double[] amplitudeSpectrum,
            out int leftBound,
            out int rightBound,
            double occupiedAmplitudePercentage = 0.99)
        {
            double sum = ArraySum(amplitudeSpectrum);
            // The band leaves out an equal share of power on each side: with 0.99 that is 0.5%
            // below and 0.5% above.
            double leftThreashold = sum * (1.0 - occupiedAmplitudePercentage) / 2.0;
            double rightThreashold = sum * (occupiedAmplitudePercentage + 1.0) / 2.0;
            leftBound = ArrayInverseCumulativeFunction(amplitudeSpectrum, leftThreashold);
            rightBound = ArrayInverseCumulativeFunction(amplitudeSpectrum, rightThreashold);
        }
    }
}
