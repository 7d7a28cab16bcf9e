/*
 * Stateless numeric helpers used by the generators. They cover per-sample formulas for cosine,
 * sine, square, triangle, sawtooth and linear chirp. Whole-buffer builders first snap the
 * frequency to the chosen coherency over a frame, then fill real or interleaved I/Q arrays. Other
 * helpers produce seeded Gaussian and uniform noise, convert decibels and angles, quantize to
 * signed codes with clip detection, and convert to and from two's complement. A GCD-based search
 * finds a buffer length that fits whole cycles of given tones.
 */
using System;
using System.Linq;

namespace DortaTor.VectorGeneration
{
    public class StaticMath
    {
        public const double PI = 3.14159265358979323846;

        public static double GetCosineValue(double amplitudeScalar, double frequencyHz, double sampleRateHz, int nthSample, double phaseOffsetRadians)
        {
            // Sample n of A·cos(2π·f/fs·n + φ), where f/fs is cycles per sample. For example, 250
            // Hz at 1000 Hz advances a quarter cycle per sample.
            return amplitudeScalar*Math.Cos(2.0*PI*(frequencyHz/sampleRateHz)*nthSample + phaseOffsetRadians);
        }

        public static double GetSineValue(double amplitudeScalar, double frequencyHz, double sampleRateHz, int nthSample, double phaseOffsetRadians)
        {
            return amplitudeScalar*Math.Sin(2.0*PI*(frequencyHz/sampleRateHz)*nthSample + phaseOffsetRadians);
        }

        public static double GetSquareValue(double amplitudeScalar, double frequencyHz, double sampleRateHz, int nthSample, double phaseOffsetRadians)
        {
            // The sign of the sine gives ±1. double.Epsilon is added so an exact zero, such as
            // sample 0 with zero phase, maps to +amplitude instead of 0.
            return amplitudeScalar * Math.Sign(Math.Sin(2.0 * PI * (frequencyHz / sampleRateHz) * nthSample + phaseOffsetRadians) + double.Epsilon);
        }

        public static double GetTriangleValue(double amplitudeScalar, double frequencyHz, double sampleRateHz, int nthSample, double phaseOffsetRadians)
        {
            // Asin(Sin(x)) folds the phase linearly into [−π/2, π/2], and 2/π scales that to [−1,
            // 1], giving a triangle that peaks at A.
            return amplitudeScalar*(2.0/PI)*
                   Math.Asin(Math.Sin(2.0*PI*(frequencyHz/sampleRateHz)*nthSample + phaseOffsetRadians));
        }

        public static double GetSawtoothValue(double amplitudeScalar, double frequencyHz, double sampleRateHz, int nthSample, double phaseOffsetRadians)
        {
            // Works in cycles: phase radians are divided by 2π, and +0.5 places zero phase
            // mid-ramp. At sample 0 with zero phase, modInput is 0.5, its fraction is 0.5 and the
            // output is 0. The output then rises to just below A and jumps to −A.
            var modInput = frequencyHz/sampleRateHz*nthSample + phaseOffsetRadians / (2.0*PI) + 0.5;
            return amplitudeScalar*(2.0*(modInput - Math.Floor(modInput)) - 1.0);
        }

        public static double GetChirpValue(double amplitudeScalar, double startFrequencyHz, double endFrequencyHz, double sampleRateHz, int nthSample, int totalNbSamples, double phaseOffsetRadians)
        {
            // Sweep rate in Hz per second is the frequency span over the duration
            // totalNbSamples/fs. For example, 0 to 100 Hz over 1000 samples at 1000 Hz gives 100
            // Hz/s.
            var chirpRate = (endFrequencyHz - startFrequencyHz)/(totalNbSamples/sampleRateHz);
            // The phase is 2π(k/2·t² + f0·t) with t = n/fs. Its instantaneous frequency f0 + k·t
            // reaches the end frequency at t = totalNbSamples/fs and keeps rising past it for
            // later samples.
            return amplitudeScalar * Math.Sin(phaseOffsetRadians + 2.0 * PI * ((chirpRate / 2.0 * Math.Pow(nthSample / sampleRateHz, 2.0) + startFrequencyHz / sampleRateHz * nthSample)));
        }

        /// <summary>
        /// Box-Muller algorithm for generating gaussian random
        /// https://en.wikipedia.org/wiki/Normal_distribution#Generating_values_from_normal_distribution
        /// </summary>
        /// <param name="random">The desired random number generator to use</param>
        /// <returns>Normally distributed double with mean 0 and standard deviation 1</returns>
        public static double GetGaussianNoiseValue(Random random)
        {
            var u1 = 1.0 - random.NextDouble(); //[0, 1) -> (0, 1)
            var u2 = 1.0 - random.NextDouble(); //[0, 1) -> (0, 1)
            return Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2 * PI * u2); //random normal(mean = 0.0, std dev = 1.0)
        }

        public static double DecibelToScalar(double decibelValue)
        {
            // Power-ratio conversion, 10^(dB/10). Amplitude callers pass half the dB value, which
            // yields 10^(dB/20).
            return Math.Pow(10.0, decibelValue / 10.0);
        }

        public static double ScalarToDecibel(double scalarValue)
        {
            return 10.0 * Math.Log10(scalarValue);
        }

        public static double DegreesToRadians(double degreesValue)
        {
            return PI * degreesValue / 180.0;
        }

        public static double RadiansToDegrees(double radiansValue)
        {
            return 180.0 * radiansValue / PI;
        }

        public static int[] AnalogToDigital(uint numberOfBits, double[] analogArray, ref bool isClipping)
        {
            // Largest positive code for a signed width, 2^(bits−1) − 1: 32767 for 16 bits, 127 for
            // 8 bits and 0 for 1 bit.
            var maxCodeUnsigned = (uint)Math.Pow(2.0, numberOfBits-1) - 1;
            var digitalArray = new int[analogArray.Length];

            for (var index = 0; index < analogArray.Length; index++)
            {
                var analogValue = analogArray[index];

                // The flag is only ever ORed and never cleared here, so the caller sets its
                // starting value.
                isClipping |= analogValue < -1.0 || analogValue > 1.0;

                analogValue = Math.Max(-1.0, Math.Min(1.0, analogValue));
                // Math.Round defaults to round-half-to-even. At 16 bits, 0.5 → 16383.5 → 16384,
                // and −1.0 maps to −32767, so −32768 is never produced.
                digitalArray[index] = (int)Math.Round(analogValue * maxCodeUnsigned);
            }

            return digitalArray;
        }

        public static T[] SignedToTwosComplement<T>(ushort numberOfBits, int[] signedArray) where T : IConvertible
        {
            // Negative values wrap by adding 2^bits: at 8 bits, −1 → 255 and −128 → 128.
            // Nonnegative values pass through unchanged.
            var maxValues = (int)Math.Pow(2.0, numberOfBits);
            var twosComplementArray = new T[signedArray.Length];
            for (var index = 0; index < (long) signedArray.Length; index++)
            {
                twosComplementArray[index] = signedArray[index] < 0 ? (T)Convert.ChangeType(signedArray[index] + maxValues, typeof(T)) : (T)Convert.ChangeType(signedArray[index], typeof(T));
            }

            return twosComplementArray;
        }

        public static int[] TwosComplementToSigned<T>(ushort numberOfBits, T[] twosComplementArray) where T : IConvertible
        {
            // Codes at or above 2^(bits−1) are read as negative: at 8 bits, 200 → 200 − 256 = −56,
            // while 127 stays 127.
            var negativeThreshold = (int)Math.Pow(2, numberOfBits-1);
            var maxValues = (int)Math.Pow(2.0, numberOfBits);
            var signedArray = new int[twosComplementArray.Length];
            for (var index = 0; index < twosComplementArray.Length; index++)
            {
                signedArray[index] = (int)Convert.ChangeType(twosComplementArray[index], typeof(int));
                signedArray[index] -= signedArray[index] >= negativeThreshold ? maxValues : 0;
            }

            return signedArray;
        }

        /// <summary>
        /// Snaps a frequency so a whole number of cycles fits in frameLength samples, letting the
        /// frame repeat without a phase jump. The cases below use this example: fs = 1000 Hz, frame
        /// = 100 samples and 123 Hz, which is 12.3 cycles.
        /// </summary>
        public static double GetCoherentFrequency(SignalCoherency coherency, double frequencyHz, double sampleRateHz, uint frameLength)
        {
            double coherentFrequency;

            switch (coherency)
            {
                case SignalCoherency.Coherent:
                    // Rounds to the nearest whole cycle count: 12.3 → 12 → 120 Hz. Math.Round
                    // rounds halves to even, so 12.5 cycles become 12.
                    coherentFrequency = Math.Round(frequencyHz / sampleRateHz * frameLength) * sampleRateHz / frameLength;
                    break;
                case SignalCoherency.CoherentWithOddNumberOfCycles:
                    // Floors half the cycle count, doubles it and adds 1: 12.3 → 6.15 → 6 → 13
                    // cycles → 130 Hz. An odd count stays put and an even count moves up by one,
                    // so 14 becomes 15.
                    coherentFrequency = (Math.Floor(frequencyHz / sampleRateHz * frameLength / 2.0) * 2.0 + 1.0) * sampleRateHz / frameLength;
                    break;
                case SignalCoherency.CoherentWithEvenNumberOfCycles:
                    // Rounds half the cycle count, then doubles it: 12.3 → 6.15 → 6 → 12 cycles →
                    // 120 Hz.
                    coherentFrequency = Math.Round(frequencyHz / sampleRateHz * frameLength / 2.0) * 2.0 * sampleRateHz / frameLength;
                    break;
                case SignalCoherency.NoCoherencyEnforced:
                default:
                    // Enum values not listed above also land here and return the input frequency
                    // unchanged.
                    coherentFrequency = frequencyHz;
                    break;
            }

            return coherentFrequency;
        }

        public static double[] GetCosineWave(
            uint numSamples, double frequencyHz, double sampleRateHz, double amplitudeScalar,
            double phaseOffsetRadians, SignalCoherency coherency, bool isComplex, out double coherentFrequencyHz, uint frameLength = 0)
        {
            // A zero frame length means the frame is the whole buffer.
            frameLength = frameLength == 0 ? numSamples : frameLength;

            var arrayLength = isComplex ? 2 * numSamples : numSamples;
            // Quadrature lags by a quarter cycle. For cosine this makes Q = A·sin(x), so I + jQ is
            // a single positive-frequency tone.
            var quadraturePhaseOffset = phaseOffsetRadians - PI/2;

            var cosineWave = new double[arrayLength];

            // Coherency is judged over frameLength, not numSamples, so a buffer longer than the
            // frame repeats whole frames.
            coherentFrequencyHz = GetCoherentFrequency(coherency, frequencyHz, sampleRateHz, frameLength);

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    cosineWave[index * 2] = GetCosineValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                    cosineWave[index * 2 + 1] = GetCosineValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, quadraturePhaseOffset);
                }
                else
                {
                    cosineWave[index] = GetCosineValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                }
            }

            return cosineWave;
        }

        public static double[] GetSineWave(
            uint numSamples, double frequencyHz, double sampleRateHz, double amplitudeScalar,
            double phaseOffsetRadians, SignalCoherency coherency, bool isComplex, out double coherentFrequencyHz, uint frameLength = 0)
        {
            frameLength = frameLength == 0 ? numSamples : frameLength;

            var arrayLength = isComplex ? 2 * numSamples : numSamples;
            // For sine, the quarter-cycle lag gives Q = A·sin(x − π/2) = −A·cos(x).
            var quadraturePhaseOffset = phaseOffsetRadians - PI/2;

            var sineWave = new double[arrayLength];

            coherentFrequencyHz = GetCoherentFrequency(coherency, frequencyHz, sampleRateHz, frameLength);

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    sineWave[index * 2] = GetSineValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                    sineWave[index * 2 + 1] = GetSineValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, quadraturePhaseOffset);
                }
                else
                {
                    sineWave[index] = GetSineValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                }
            }

            return sineWave;
        }

        public static double[] GetSquareWave(uint numSamples, double frequencyHz, double sampleRateHz,
            double amplitudeScalar, double phaseOffsetRadians, SignalCoherency coherency, bool isComplex, out double coherentFrequencyHz, uint frameLength = 0)
        {
            frameLength = frameLength == 0 ? numSamples : frameLength;

            var arrayLength = isComplex ? 2 * numSamples : numSamples;
            var quadraturePhaseOffset = phaseOffsetRadians - PI / 2;

            var squareWave = new double[arrayLength];

            coherentFrequencyHz = GetCoherentFrequency(coherency, frequencyHz, sampleRateHz, frameLength);

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    squareWave[index * 2] = GetSquareValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                    squareWave[index * 2 + 1] = GetSquareValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, quadraturePhaseOffset);
                }
                else
                {
                    squareWave[index] = GetSquareValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                }
            }

            return squareWave;
        }

        public static double[] GetTriangleWave(uint numSamples, double frequencyHz, double sampleRateHz,
            double amplitudeScalar, double phaseOffsetRadians, SignalCoherency coherency, bool isComplex, out double coherentFrequencyHz, uint frameLength = 0)
        {
            frameLength = frameLength == 0 ? numSamples : frameLength;

            var arrayLength = isComplex ? 2*numSamples : numSamples;
            var quadraturePhaseOffset = phaseOffsetRadians - PI/2;

            var triangleWave = new double[arrayLength];

            coherentFrequencyHz = GetCoherentFrequency(coherency, frequencyHz, sampleRateHz, frameLength);

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    triangleWave[index * 2] = GetTriangleValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                    triangleWave[index * 2 + 1] = GetTriangleValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, quadraturePhaseOffset);
                }
                else
                {
                    triangleWave[index] = GetTriangleValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                }
            }

            return triangleWave;
        }

        public static double[] GetSawtoothWave(
            uint numSamples, double frequencyHz, double sampleRateHz, double amplitudeScalar,
            double phaseOffsetRadians, SignalCoherency coherency, bool isComplex, out double coherentFrequencyHz, uint frameLength = 0)
        {
            frameLength = frameLength == 0 ? numSamples : frameLength;

            var arrayLength = isComplex ? 2 * numSamples : numSamples;
            // GetSawtoothValue divides the phase by 2π, so this −π/2 shifts the ramp by a quarter
            // cycle (−0.25).
            var quadraturePhaseOffset = phaseOffsetRadians - PI/2;

            var sawtoothWave = new double[arrayLength];

            coherentFrequencyHz = GetCoherentFrequency(coherency, frequencyHz, sampleRateHz, frameLength);

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    sawtoothWave[index * 2] = GetSawtoothValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                    sawtoothWave[index * 2 + 1] = GetSawtoothValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, quadraturePhaseOffset);
                }
                else
                {
                    sawtoothWave[index] = GetSawtoothValue(amplitudeScalar, coherentFrequencyHz, sampleRateHz, index, phaseOffsetRadians);
                }
            }

            return sawtoothWave;
        }

        public static double[] GetChirpWave(uint numSamples, double startFrequencyHz, double endFrequencyHz, double sampleRateHz,
            double amplitudeScalar, double phaseOffsetRadians, bool isComplex, uint frameLength = 0)
        {
            // Here frameLength sets the sweep duration rather than a coherency frame; the chirp
            // frequencies are not adjusted and nothing is reported back.
            frameLength = frameLength == 0 ? numSamples : frameLength;

            var arrayLength = isComplex ? 2*numSamples : numSamples;
            var quadraturePhaseOffset = phaseOffsetRadians - PI/2;

            var chirpWave = new double[arrayLength];

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    chirpWave[index * 2] = GetChirpValue(amplitudeScalar, startFrequencyHz, endFrequencyHz, sampleRateHz, index, (int)frameLength, phaseOffsetRadians);
                    chirpWave[index * 2 + 1] = GetChirpValue(amplitudeScalar, startFrequencyHz, endFrequencyHz, sampleRateHz, index, (int)frameLength, quadraturePhaseOffset);
                }
                else
                {
                    chirpWave[index] = GetChirpValue(amplitudeScalar, startFrequencyHz, endFrequencyHz, sampleRateHz, index, (int)frameLength, phaseOffsetRadians);
                }
            }

            return chirpWave;
        }

        public static double[] GetGaussianWhiteNoise(
            uint numSamples, double amplitudeScalar, bool isComplex, int? inPhaseSeed = null, int? quadratureSeed = null)
        {
            var sampleArray = new double[isComplex ? 2 * numSamples : numSamples];

            var random = inPhaseSeed.HasValue ? new Random(inPhaseSeed.Value) : new Random();
            var random90 = quadratureSeed.HasValue ? new Random(quadratureSeed.Value) : new Random();

            // Tracks the largest value drawn for each channel, used below for scaling.
            var inPhaseAbsMax = double.MinValue;
            var quadratureAbsMax = double.MinValue;

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    var gaussVal = GetGaussianNoiseValue(random);
                    inPhaseAbsMax = gaussVal > inPhaseAbsMax ? gaussVal : inPhaseAbsMax;
                    sampleArray[index * 2] = gaussVal;

                    var gaussVal90 = GetGaussianNoiseValue(random90);
                    quadratureAbsMax = gaussVal90 > quadratureAbsMax ? gaussVal90 : quadratureAbsMax;
                    sampleArray[index * 2 + 1] = gaussVal90;
                }
                else
                {
                    var gaussVal = GetGaussianNoiseValue(random);
                    inPhaseAbsMax = gaussVal > inPhaseAbsMax ? gaussVal : inPhaseAbsMax;
                    sampleArray[index] = gaussVal;
                }
            }

            // Scales each channel so its largest drawn value becomes A/2, with double.Epsilon
            // keeping the divisor nonzero. For example, a maximum of 3.2 with A = 1 gives a factor
            // of 1/6.4.
            var gaussNorm = amplitudeScalar/(2.0*(inPhaseAbsMax + double.Epsilon));
            var gaussNorm90 = amplitudeScalar/(2.0*(quadratureAbsMax + double.Epsilon));

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    sampleArray[index*2] *= gaussNorm;
                    sampleArray[index*2 + 1] *= gaussNorm90;
                }
                else
                {
                    sampleArray[index] *= gaussNorm;
                }
            }

            return sampleArray;
        }

        public static double[] GetUniformNoise(uint numSamples, double amplitudeScalar, bool isComplex, int? inPhaseSeed = null,
            int? quadratureSeed = null)
        {
            var sampleArray = new double[isComplex ? 2 * numSamples : numSamples];

            var random = inPhaseSeed.HasValue ? new Random(inPhaseSeed.Value) : new Random();
            var random90 = quadratureSeed.HasValue ? new Random(quadratureSeed.Value) : new Random();

            for (var index = 0; index < numSamples; index++)
            {
                if (isComplex)
                {
                    // NextDouble is in [0, 1), so each value lies in [−A/2, A/2).
                    sampleArray[index * 2] = amplitudeScalar * (random.NextDouble() - 0.5);
                    sampleArray[index * 2 + 1] = amplitudeScalar * (random90.NextDouble() - 0.5);
                }
                else
                {
                    sampleArray[index] = amplitudeScalar * (random.NextDouble() - 0.5);
                }
            }

            return sampleArray;
        }

        /// <summary>
        /// Finds the smallest buffer length at or above the minimum that holds a whole number of
        /// cycles of every tone. Example: fs 1000 with tones 300 and 450 gives a tone GCD of 150
        /// and an overall GCD of 50. One common period is then 1000/50 = 20 samples. A minimum of
        /// 100 yields 100, which holds 30 and 45 cycles.
        /// </summary>
        public static ulong OptimumBufferLength(ulong minimumBufferLength, ulong maximumBufferLength, ulong sampleRateHz, ref bool isCoherent, params long[] toneFrequenciesHz)
        {
            if (minimumBufferLength > maximumBufferLength)
            {
                throw new ArgumentException($"Minimum buffer length {minimumBufferLength} is greater than maximum buffer length {maximumBufferLength}.");
            }

            if (sampleRateHz == 0 || maximumBufferLength == 0)
            {
                // Returns before isCoherent is touched, so the caller's value is left as it was.
                return 0;
            }

            var toneGcd = GCD(sampleRateHz, GCD(toneFrequenciesHz));

            // With no tones, the tone GCD is 0 and GCD(fs, 0) = fs, so the period is 1 and the
            // minimum itself is returned (or 1 if the minimum is 0).
            var frequencyResolution = sampleRateHz / toneGcd;

            uint multiplier = 1;

            // Linear search for the smallest multiple; a minimum of 0 still yields one full
            // period.
            while (multiplier * frequencyResolution < minimumBufferLength)
            {
                multiplier++;
            }

            var coherentBufferLength = multiplier * frequencyResolution;

            isCoherent = true;

            // When the coherent length exceeds the maximum, the maximum is returned and isCoherent
            // reports that it is not coherent.
            if (coherentBufferLength > maximumBufferLength)
            {
                isCoherent = false;
                coherentBufferLength = maximumBufferLength;
            }

            return coherentBufferLength;
        }

        /// <summary>
        /// Decimal overload for fractional rates and tones. For example, fs 1000 with a 12.5 Hz
        /// tone gives a GCD of 12.5 and a period of 80 samples.
        /// </summary>
        public static ulong OptimumBufferLength(ulong minimumBufferLength, ulong maximumBufferLength, decimal sampleRateHz, ref bool isCoherent, params decimal[] toneFrequenciesHz)
        {
            if (minimumBufferLength > maximumBufferLength)
            {
                throw new ArgumentException($"Minimum buffer length {minimumBufferLength} is greater than maximum buffer length {maximumBufferLength}.");
            }

            if (decimal.Zero == sampleRateHz || maximumBufferLength == 0)
            {
                return 0;
            }

            var toneGcd = GCD(sampleRateHz, GCD(toneFrequenciesHz));

            // Abs covers a negative sample rate, since the decimal GCD is never negative.
            var frequencyResolution = Math.Abs(sampleRateHz / toneGcd);

            uint multiplier = 1;

            while (multiplier * frequencyResolution < minimumBufferLength)
            {
                multiplier++;
            }

            var coherentBufferLength = multiplier * frequencyResolution;

            if (coherentBufferLength > maximumBufferLength)
            {
                isCoherent = false;
                return maximumBufferLength;
            }

            isCoherent = true;
            return Convert.ToUInt64(coherentBufferLength);
        }

        public static ulong GCD(params Int64[] values)
        {
            // Absolute values make a negative frequency count the same as its magnitude.
            return GCD(values.ToList().Select(x => (UInt64) Math.Abs(x)).ToArray());
        }

        public static UInt64 GCD(params UInt64[] values)
        {
            // A null or empty input gives 0. Since GCD(x, 0) = x, that result is neutral when
            // nested into another GCD.
            if (values == null || values.Length == 0)
            {
                return 0;
            }

            if (1 == values.Length)
            {
                return values[0];
            }

            if (2 == values.Length)
            {
                return GCD(values[0], values[1]);
            }

            // Folds from the right: GCD(a, GCD(b, GCD(c, …))).
            return GCD(values[0], GCD(values.Skip(1).ToArray()));
        }

        public static decimal GCD(params decimal[] values)
        {
            if (values == null || values.Length == 0)
            {
                return decimal.Zero;
            }

            if (1 == values.Length)
            {
                return values[0];
            }

            if (2 == values.Length)
            {
                return GCD(values[0], values[1]);
            }

            return GCD(values[0], GCD(values.Skip(1).ToArray()));
        }

        protected static UInt64 GCD(UInt64 a, UInt64 b)
        {
            // Euclid by remainder: for 12 and 18, b becomes 6, then a becomes 0, and 6 is
            // returned. The loop stops once either value is 0, so GCD(0, 0) is 0.
            while (a != 0 && b != 0)
            {
                if (a > b)
                {
                    a %= b;
                }
                else
                {
                    b %= a;
                }
            }

            return a == 0 ? b : a;
        }

        protected static decimal GCD(decimal a, decimal b)
        {
            // Signs are removed first so the result is nonnegative. Decimal % is exact, so 1000
            // and 12.5 give 12.5.
            if (decimal.Zero > a)
            {
                a = -a;
            }

            if (decimal.Zero > b)
            {
                b = -b;
            }

            while (a != decimal.Zero && b != decimal.Zero)
            {
                if (a > b)
                {
                    a %= b;
                }
                else
                {
                    b %= a;
                }
            }
            return a == decimal.Zero ? b : a;
        }
    }
}
