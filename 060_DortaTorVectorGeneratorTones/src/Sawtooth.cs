using System;
using NationalInstruments.Analysis.SignalGeneration;

namespace DortaTor.Vector.Generator.Tones
{
    public class Sawtooth : IBasicFunctionGenerator 
    {
        private double relativePhase;

        /// <summary>
        /// This is the signed frequency after snapping to whole cycles, and it is negative when the
        /// desired frequency is negative; the generator only ever receives its magnitude.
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

        private BasicFunctionGenerator bfg = new BasicFunctionGenerator(BasicFunctionGeneratorSignal.SawToothWave);
        private int resolution = 16;
        private ScalingMode scalingMode = ScalingMode.Resolution;

        public string Name { get { return "Sawtooth"; } }

        public double RelativePhase
        {
            get { return relativePhase; }
            // The value is only stored here and reaches the generator when GenerateI or GenerateQ
            // runs, so changing it needs no recalculation.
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

                if (scalingMode == ScalingMode.Fractional)
                {
                    // Fractional mode: 0 dB gives a peak of 1.0.
                    bfg.Amplitude = 1.0 * Math.Pow(10.0, amplitude / 20.0);
                }
                else
                {
                    // Resolution mode maps 0 dB to the largest half-range count, which for 16 bits
                    // is floor(65535 / 2) = 32767; at -6 dB that becomes about 32767 × 0.501 ≈
                    // 16423.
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
                // Unsigned output is centred on the mid-scale, which is not floored, so at 16 bits
                // an offset of 0 gives a generator offset of 32767.5.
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
                // Assigning through the property rather than the field is what runs the mid-scale
                // calculation again for the new bit count.
                Offset = offset;

                if (scalingMode == ScalingMode.Fractional)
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

                if (scalingMode == ScalingMode.Fractional)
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
            // The reset comes before the phase is set, so each record is built from a fresh
            // generator state at this phase.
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
                // This counts the whole cycles that fit in the record, rounded down: 1000 Hz at
                // 100 kHz over 1000 samples gives 10.
                double realCycles = Math.Floor(Math.Abs(this.desiredFrequency) / this.sampleRate * this.numberOfSamples);
                // Unless even counts are allowed, an even count is raised by one, so 10 becomes 11
                // and 0 becomes 1.
                if (!allowEvenCycleCount)
                    if ((realCycles % 2) == 0)
                        realCycles++;

                // The count is turned back into the frequency that fits exactly: 11 / 1000 ×
                // 100000 = 1100 Hz.
                actualFrequency = realCycles / numberOfSamples * sampleRate;
                if (desiredFrequency < 0)
                    actualFrequency *= -1;

                cycleCount = (int)realCycles;
                bfg.Frequency = Math.Abs(this.actualFrequency);
            }
            catch
            {
                // Any exception raised in the calculation, including one from the generator's
                // setters, comes out as an ArgumentException with this fixed message.
                throw new ArgumentException("Actual frequency could not be calculated!");
            }
        }
    }
}
