using System;
using NationalInstruments.Analysis.SignalGeneration;

namespace DortaTor.Vector.Generator.Tones
{
    public class Triangle : IBasicFunctionGenerator 
    {
        private double relativePhase;

        /// <summary>
        /// This keeps the sign of the desired frequency after snapping, while the generator is
        /// given only the absolute value.
        /// </summary>
        private double actualFrequency;
        private double desiredFrequency;

        private double amplitude;

        private double sampleRate;
        private double offset;
        private int numberOfSamples;
        private int cycleCount;

        private bool allowEvenCycleCount;
        private bool unsigned;

        private BasicFunctionGenerator bfg = new BasicFunctionGenerator(BasicFunctionGeneratorSignal.TriangleWave);
        private int resolution = 16;
        private ScalingMode scalingMode = ScalingMode.Resolution;

        public string Name { get { return "Triangle"; } }

        public double RelativePhase
        {
            get { return relativePhase; }
            // The phase is applied only when a record is generated, so setting it does not touch
            // the generator.
            set { relativePhase = value; }
        }

        public double DesiredFrequency
        {
            get { return desiredFrequency; }
            set
            {
                desiredFrequency = value;
                RefreshActualFrequency();
            }
        }

        public double Frequency
        {
            get { return actualFrequency; }
        }

        public double Amplitude
        {
            get { return amplitude; }
            set
            {
                amplitude = value;

                if (scalingMode == ScalingMode.User)
                {
                    // User mode makes 0 dB a peak of 1.0, so +20 dB gives 10.0, with no dependence
                    // on resolution.
                    bfg.Amplitude = 1.0 * Math.Pow(10.0, amplitude / 20.0); 
                }
                else
                {
                    // Other modes scale to the half-range count: 16 bits gives floor(65535 / 2) =
                    // 32767 at 0 dB, and about 16423 at -6 dB.
                    bfg.Amplitude = Math.Floor((Math.Pow(2.0, resolution) - 1.0) / 2.0) * Math.Pow(10.0, amplitude / 20.0);
                }
            }

        }

        public double SampleRate
        {
            get { return sampleRate; }
            set
            {
                sampleRate = value;
                bfg.SamplingRate = value;
                RefreshActualFrequency();
            }
        }

        public double Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                // The unsigned mid-scale is added without flooring, so 16 bits with offset 0
                // places the generator offset at 32767.5.
                if (unsigned)
                    bfg.Offset = offset + (Math.Pow(2.0, resolution) - 1.0) / 2.0;
                else
                    bfg.Offset = offset;
            }
        }

        public int NumberOfSamples
        {
            get { return numberOfSamples; }
            set
            {
                numberOfSamples = value;
                bfg.NumberOfSamples = value;
                RefreshActualFrequency();
            }
        }

        public int NumberOfCycles { get { return cycleCount; } }

        public bool AllowEvenNumberOfCycles
        {
            get { return allowEvenCycleCount; }
            set
            {
                allowEvenCycleCount = value;
                RefreshActualFrequency();
            }
        }

        public bool Unsigned
        {
            get { return unsigned; }
            set
            {
                unsigned = value;
                if (unsigned)
                    bfg.Offset = offset + (Math.Pow(2.0, resolution) - 1.0) / 2.0;
                else
                    bfg.Offset = offset;
            }
        }

        public int Resolution
        {
            get { return resolution; }
            set
            {
                // The unsigned mid-scale depends on the resolution, so the offset is recomputed
                // here as well.
                resolution = value;
                // Going through the Offset setter recomputes the mid-scale for the new resolution
                // before the amplitude is rescaled below.
                Offset = offset;

                if (scalingMode == ScalingMode.User)
                {
                    bfg.Amplitude = 1.0 * Math.Pow(10.0, amplitude / 20.0);
                }
                else
                {
                    bfg.Amplitude = Math.Floor((Math.Pow(2.0, resolution) - 1.0) / 2.0) * Math.Pow(10.0, amplitude / 20.0);
                }

            }
        }

        public ScalingMode ScalingMode
        {
            get { return scalingMode; }
            set
            {
                scalingMode = value;

                if (scalingMode == ScalingMode.User)
                {
                    bfg.Amplitude = 1.0 * Math.Pow(10.0, amplitude / 20.0);
                }
                else
                {
                    bfg.Amplitude = Math.Floor((Math.Pow(2.0, resolution) - 1.0) / 2.0) * Math.Pow(10.0, amplitude / 20.0);
                }
            }
        }

        public double[] GenerateI()
        {
            // Resetting first means every record starts from a fresh generator state with the
            // phase set on the next line.
            bfg.Reset();
            bfg.Phase = relativePhase;
            return bfg.Generate();
        }

        public double[] GenerateQ()
        {
            bfg.Reset();

            if (actualFrequency > 0)
                bfg.Phase = relativePhase - 90;
            else
                bfg.Phase = relativePhase + 90;

            return bfg.Generate();
        }

        private void RefreshActualFrequency()
        {
            try
            {
                // Whole cycles in the record are rounded down, so 2500 Hz at 100 kHz over 400
                // samples gives exactly 10.
                double realCycles = Math.Floor(Math.Abs(this.desiredFrequency) / this.sampleRate * this.numberOfSamples);
                // An even count is raised to the next odd one unless even counts are allowed, so
                // 10 becomes 11.
                if (!allowEvenCycleCount)
                    if ((realCycles % 2) == 0)
                        realCycles++;

                // The cycle count becomes the exactly fitting frequency: 11 / 400 × 100000 = 2750
                // Hz, or -2750 when the desired frequency was negative.
                actualFrequency = realCycles / numberOfSamples * sampleRate;
                if (desiredFrequency < 0)
                    actualFrequency *= -1;

                cycleCount = (int)realCycles;
                bfg.Frequency = Math.Abs(this.actualFrequency);
            }
            catch
            {
                // Any failure in this calculation or in the generator's setters is rethrown as an
                // ArgumentException with a fixed message.
                throw new ArgumentException("Actual frequency could not be calculated!");
            }
        }
    }
}
