using System;
using NationalInstruments.Analysis.SignalGeneration;

namespace DortaTor.Vector.Generator.Chirp
{
    public class Chirp
    {
        ///<summary>
        ///Bit resolution of output waveform.
        ///</summary>
        private int resolution = 16;

        ///<summary>
        ///Chirp scaling mode. Given as fractional between 0 and 1, or with resolution as bits are supported.
        ///</summary>
        public enum ScalingModes { Fractional = 0, Resolution = 1 };
        private ScalingModes scalingMode = ScalingModes.Resolution;

        ///<summary>
        ///Waveform phase offset.
        ///</summary>
        private double relativePhase;
        public double RelativePhase { get { return relativePhase; } set { relativePhase = value; } }

        ///<summary>
        ///Chirp sweep start frequency.
        ///</summary>
        private double startFrequency;
        public double StartFrequency { get { return startFrequency; } set { startFrequency = value; } }

        ///<summary>
        ///Chirp sweep end frequency.
        ///</summary>
        private double endFrequency;
        public double EndFrequency { get { return endFrequency; } set { endFrequency = value; } }

        ///<summary>
        ///Amplitude of waveform.
        ///</summary>
        private double amplitude;
        private double uiAmplitude;
        public double Amplitude
        {
            get
            { return uiAmplitude; }
            set
            {
                // The entered decibel value is kept so the linear peak can be rebuilt when the
                // resolution or scaling mode changes.
                uiAmplitude = value;
                switch (scalingMode)
                {
                    case ScalingModes.Fractional:
                        // Decibels relative to full scale 1.0: 0 dB gives 1.0, -20 dB gives 0.1,
                        // +6 dB about 2.0.
                        amplitude = (1) * Math.Pow(10, value / 20);
                        break;
                    case ScalingModes.Resolution:
                        // Full-scale peak for a signed range of the given bit depth, halved and
                        // floored: 16 bits gives floor(65535 / 2) = 32767, so 0 dB yields a peak
                        // of 32767 and -6 dB about 16422.
                        amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, value / 20);
                        break;
                }
                this.Offset = uiOffset;
            }
        }

        ///<summary>
        ///Output sample rate of waveform.
        ///</summary>
        private double sampleRate;
        public double SampleRate { get { return sampleRate; } set { sampleRate = value; } }

        ///<summary>
        ///DC offset of waveform.
        ///</summary>
        private double offset;
        private double uiOffset;
        public double Offset
        {
            get
            { return uiOffset;}
            set
            {
                //Applies an amplitude offset if the user has selected an unsigned output.
                if(unsigned)
                {
                    // Raising the waveform by its own peak moves its lowest point to the requested
                    // offset; this uses the amplitude current at the moment of assignment.
                    this.offset = value + this.amplitude;
                    uiOffset = value;
                }
                else
                {
                    this.offset = value;
                    uiOffset = value;
                }
            }
        }

        ///<summary>
        ///Number of samples in output waveform.
        ///</summary>
        private int numberOfSamples;
        public int NumberOfSamples { get { return numberOfSamples; } set { numberOfSamples = value; } }

        ///<summary>
        ///Number of cycles in output waveform.
        ///</summary>  
        private int cycleCount;
        /// <summary>
        /// This value is only returned here and never assigned in this class, so it stays at its
        /// default of zero.
        /// </summary>
        public int NumberOfCycles { get { return cycleCount; } }

        ///<summary>
        ///Specifies that an even number of cycles may be in output waveform
        ///allows for output to continue seamlessly when repeated.
        ///</summary>
        private bool allowEvenCycleCount;
        public bool AllowEvenNumberOfCycles { get { return allowEvenCycleCount; } set { allowEvenCycleCount = value; } }

        ///<summary>
        ///Specifies that the output waveform is unsigned.
        ///</summary>
        private bool unsigned;
        public bool Unsigned
        {
            get
            { return unsigned; }
            set
            {
                unsigned = value;
                // Recomputes the effective offset from the entered value so that toggling this
                // flag twice returns to the same offset.
                if(unsigned)
                    this.offset = uiOffset + this.amplitude;
                else
                    this.offset = uiOffset;
            }
        }

        public int Resolution
        {
            get { return resolution; }
            set
            {
                // The peak is recalculated here because it depends on the bit depth when scaling
                // by resolution.
                resolution = value;
                switch (scalingMode)
                {
                    case ScalingModes.Fractional:
                        amplitude = (1) * Math.Pow(10, uiAmplitude / 20);
                        break;
                    case ScalingModes.Resolution:
                        amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, uiAmplitude / 20);
                        break;
                }
                this.Offset = uiOffset;

            }
        }
        public ScalingModes ScalingMode
        {
            get
            { return this.scalingMode; }
            set
            {
                // Switching mode rescales the same decibel value against a different full scale,
                // so the linear peak can change by orders of magnitude.
                this.scalingMode = value;
                switch (this.scalingMode)
                {
                    case ScalingModes.Fractional:
                        amplitude = (1) * Math.Pow(10, uiAmplitude / 20);
                        break;
                    case ScalingModes.Resolution:
                        amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, uiAmplitude / 20);
                        break;
                }
                this.Offset = uiOffset;
            }
        }

        public double[] GenerateI()
        {
            // Frequencies are passed as fractions of the sample rate, so a sample rate of zero
            // produces infinite or undefined normalized frequencies.
            double[] output = PatternGeneration.Chirp(numberOfSamples, amplitude, startFrequency/sampleRate, endFrequency/sampleRate);
            for (int i = 0; i < output.Length; i++) {
                // The stored offset already includes the peak when unsigned output is selected.
                output[i] += this.offset;
            }
            return output;
        }

        public double[] GenerateQ()
        {
            // The same sweep as PatternGeneration.Chirp, a*sin(2*pi*(f1*i + (f2-f1)/n*i*i/2)), shifted
            // by the relative phase less 90 degrees, so that I and Q sweep on one side of the spectrum.
            double[] output = new double[numberOfSamples];
            double sweep = (endFrequency - startFrequency) / sampleRate / numberOfSamples;
            for (int i = 0; i < output.Length; i++) {
                output[i] = amplitude * Math.Sin(2 * Math.PI * (startFrequency / sampleRate * i + sweep * i * i / 2) + (relativePhase - 90) * Math.PI / 180);
                output[i] += this.offset;
            }
            return output;
        }
    }
}
