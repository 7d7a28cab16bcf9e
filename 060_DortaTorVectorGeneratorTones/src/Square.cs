using System;
using NationalInstruments.Analysis.SignalGeneration;

namespace DortaTor.Vector.Generator.Tones
{
    /// <summary>
    /// Class to generate square wave stimulus
    /// </summary>
    public class Square : IBasicFunctionGenerator
    {
        /// <summary>
        /// Phase in degrees, applied to I; Q is generated at ±90° from it.
        /// </summary>
        private double relativePhase;

        private double actualFrequency;
        private double desiredFrequency;

        private double amplitude;

        private double sampleRate;
        private double offset;
        private int numberOfSamples;
        private int cycleCount;

        private bool allowEvenCycleCount;
        private bool unsigned;

        private BasicFunctionGenerator bfg = new BasicFunctionGenerator(BasicFunctionGeneratorSignal.SquareWave);
        private int resolution = 16;
        private ScalingMode scalingMode = ScalingMode.Resolution;
        /// <summary>
        /// Square wave constructor
        /// </summary>
        public Square()
        { }

        /// <summary>
        /// The name of the type of this stimulus ("Square")
        /// </summary>
        public string Name { get { return "Square"; } }

        /// <summary>
        /// Gets/sets the relative phsae in degrees
        /// </summary>
        public double RelativePhase
        {
            get { return this.relativePhase; }
            set { this.relativePhase = value; }
        }

        /// <summary>
        /// Gets/sets the desired frequency. Note that depending on the desired
        /// record length and the desired clock frequency, the actual frequency
        /// generated may differ
        /// </summary>
        public double DesiredFrequency
        {
            get { return this.desiredFrequency; }
            set
            {
                this.desiredFrequency = value;
                this.RefreshActualFrequency();
            }
        }

        /// <summary>
        /// Actual achieved frequency
        /// </summary>
        public double Frequency { get { return this.actualFrequency; } }

        /// <summary>
        /// Gets/sets the desired amplitude in dB
        /// </summary>
        public double Amplitude
        {
            get { return this.amplitude; }
            set
            {
                this.amplitude = value;

                if (this.scalingMode == ScalingMode.User)
                {
                    // User mode: 0 dB means a peak of 1.0 full scale; +10 dB gives about 3.162.
                    this.bfg.Amplitude = 1.0 * Math.Pow(10.0, this.amplitude / 20.0); // assume 0 dB means 0 dBFS, then +10 dB would mean 3.162x above 1 FS (ie. 3.162 FS)
                }
                else
                {
                    // Resolution mode: 0 dB is half the code span, e.g. 16 bits gives 32767, and
                    // -6 dB gives about 16422.
                    this.bfg.Amplitude = Math.Floor((Math.Pow(2.0, this.resolution) - 1.0) / 2.0) * Math.Pow(10.0, this.amplitude / 20.0); //Assumes 0 dB is max possible output, then -6 dB is half the max output).
                }


            }
        }

        /// <summary>
        /// Clock rate
        /// </summary>
        public double SampleRate
        {
            get { return this.sampleRate; }
            set
            {
                this.sampleRate = value;
                this.bfg.SamplingRate = value;
                this.RefreshActualFrequency();
            }
        }

        /// <summary>
        /// Gets/sets the digital offset (if any)
        /// </summary>
        public double Offset
        {
            get { return this.offset; }
            set
            {
                this.offset = value;
                // Unsigned output shifts the wave to mid-scale, e.g. 32767.5 for 16 bits, plus the
                // user offset.
                if (this.unsigned)
                    this.bfg.Offset = this.offset + (Math.Pow(2.0, this.resolution) - 1.0) / 2.0;
                else
                    this.bfg.Offset = this.offset;
            }
        }

        /// <summary>
        /// Gets/sets the record length of the generated stimulus
        /// </summary>
        public int NumberOfSamples
        {
            get { return this.numberOfSamples; }
            set
            {
                this.numberOfSamples = value;
                this.bfg.NumberOfSamples = value;
                this.RefreshActualFrequency();
            }
        }

        /// <summary>
        /// Returns the number of cycles in the record
        /// </summary>
        public int NumberOfCycles { get { return this.cycleCount; } }

        /// <summary>
        /// If true, even number of cycles are allowed in the record
        /// </summary>
        public bool AllowEvenNumberOfCycles
        {
            get { return this.allowEvenCycleCount; }
            set
            {
                this.allowEvenCycleCount = value;
                this.RefreshActualFrequency();
            }
        }

        /// <summary>
        /// Gets/sets whether the output is unsigned (offset shifted to mid-scale)
        /// </summary>
        public bool Unsigned
        {
            get { return this.unsigned; }
            set
            {
                this.unsigned = value;
                // Recomputes the generator offset from the stored offset and resolution when the
                // mode changes.
                if (this.unsigned)
                    this.bfg.Offset = this.offset + (Math.Pow(2.0, this.resolution) - 1.0) / 2.0;
                else
                    this.bfg.Offset = this.offset;
            }
        }

        /// <summary>
        /// Converter resolution in bits
        /// </summary>
        public int Resolution
        {
            get { return resolution; }
            set
            {
                // Resolution changes both the amplitude and the unsigned mid-scale, so the
                // offset is recomputed here as well.
                resolution = value;
                this.Offset = this.offset;

                if (this.scalingMode == ScalingMode.User)
                {
                    this.bfg.Amplitude = 1.0 * Math.Pow(10.0, this.amplitude / 20.0);
                }
                else
                {
                    this.bfg.Amplitude = Math.Floor((Math.Pow(2.0, this.resolution) - 1.0) / 2.0) * Math.Pow(10.0, this.amplitude / 20.0);
                }

            }
        }

        /// <summary>
        /// Returns the current amplitude scaling mode (User/Resolution)
        /// </summary>
        public ScalingMode ScalingMode
        {
            get { return scalingMode; }
            set
            {
                scalingMode = value;

                if (this.scalingMode == ScalingMode.User)
                {
                    this.bfg.Amplitude = 1.0 * Math.Pow(10.0, this.amplitude / 20.0);
                }
                else
                {
                    this.bfg.Amplitude = Math.Floor((Math.Pow(2.0, this.resolution) - 1.0) / 2.0) * Math.Pow(10.0, this.amplitude / 20.0);
                }
            }
        }

        /// <summary>
        /// Generates the I array of samples
        /// </summary>
        /// <returns></returns>
        public double[] GenerateI()
        {
            bfg.Reset();
            bfg.Phase = this.relativePhase;
            return bfg.Generate();
        }

        /// <summary>
        /// Generates the Q array of samples
        /// </summary>
        /// <returns></returns>
        public double[] GenerateQ()
        {
            bfg.Reset();

            if (this.actualFrequency > 0)
                bfg.Phase = this.relativePhase - 90;
            else
                bfg.Phase = this.relativePhase + 90;

            return bfg.Generate();
        }

        private void RefreshActualFrequency()
        {
            try
            {
                // Snaps to whole cycles per record; with even counts disallowed, an even count
                // becomes odd, so 0 becomes 1.
                double realCycles = Math.Floor(Math.Abs(this.desiredFrequency) / this.sampleRate * this.numberOfSamples);
                if (!allowEvenCycleCount)
                    if ((realCycles % 2) == 0)
                        realCycles++;

                this.actualFrequency = realCycles / this.numberOfSamples * this.sampleRate;
                // The generator runs at |f|; the sign is kept only in actualFrequency to select
                // the Q phase direction.
                if (this.desiredFrequency < 0)
                    this.actualFrequency *= -1;

                this.cycleCount = (int)realCycles;
                this.bfg.Frequency = Math.Abs(this.actualFrequency);
            }
            catch
            {
                // Any failure during the calculation, such as a NaN cast to int or a generator
                // rejecting a value, is reported as an ArgumentException.
                throw new ArgumentException("Actual frequency could not be calculated!");
            }
        }
    }
}
