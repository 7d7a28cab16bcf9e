using System;
using NationalInstruments.Analysis.SignalGeneration;
using NationalInstruments.Analysis.Dsp;
using NationalInstruments.UI;
using NationalInstruments;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.Generator.Tones
{
    /// <summary>
    /// This class generates a single tone (single sine wave).  It's often
    /// combined with other OneTone objects to create multi-tones.
    /// </summary>
    public class OneTone
    {
        private SineSignal bfgI = new SineSignal();
        private SineSignal bfgQ = new SineSignal();
        private double desiredFrequency;
        private double phase;
        private double dBAmplitude;
        private double overallAmplitude;
        private int recordLen;
        private double clockFreq;
        private int ampDivider = 1;
        private bool allowEvenCycles;

        // Ctors ---------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public OneTone()
        {
        }

        // Public Properties ---------------------------------------------------
        /// <summary>
        /// Returns a human friendly description of the desired signal
        /// </summary>
        public string DesiredDetailsString
        {
            get
            {
                FormatString hz = new FormatString(FormatStringMode.Engineering, "S'Hz'");
                return "Sine " + hz.FormatDouble(desiredFrequency) + "; " + dBAmplitude.ToString("F3") + "dB; " + phase.ToString("F1") + "°";
            }
        }

        /// <summary>
        /// Returns a human friendly description of the calculated actual signal
        /// </summary>
        public string CalculatedDetailsString
        {
            get
            {
                FormatString hz = new FormatString(FormatStringMode.Engineering, "S'Hz'");
                // A zero clock frequency leads to a division by zero when the frequency is
                // computed, leaving a NaN or infinite frequency, so this is checked first.
                if (double.IsNaN(bfgI.Frequency) || double.IsInfinity(bfgI.Frequency))
                    return "Unable to generate; check Sample Rate";
                // Valid requires a positive clock and |frequency| ≤ Fs/2; the message reports the
                // minimum rate, twice the requested frequency.
                if (!Valid)
                    return "Sample Rate should be ≥ " + hz.FormatDouble(Math.Abs(desiredFrequency) * 2.0);
                if (NumberOfCycles <= 0)
                    return "Tone Frequency too low for a complete cycle. Lower Clock Frequency or increase Record Length";

                // For negative tones the actual frequency is shown negated; with NCO enabled, Loc
                // is the tone plus the NCO offset.
                if (NcoOffsetFreqEnabled)
                    if (desiredFrequency < 0)
                        return "Actual: " + hz.FormatDouble((-1.0 * bfgI.Frequency)) + ", " + NumberOfCycles.ToString() + " cycles NCO: " + hz.FormatDouble(NcoOffsetFreq) + ", Loc: " + hz.FormatDouble(-1.0 * bfgI.Frequency + NcoOffsetFreq);
                    else
                        return "Actual: " + hz.FormatDouble(bfgI.Frequency) + ", " + NumberOfCycles.ToString() + " cycles, NCO: " + hz.FormatDouble(NcoOffsetFreq) + ", Loc: " + hz.FormatDouble(bfgI.Frequency + NcoOffsetFreq);
                else
                    if (desiredFrequency < 0)
                        return "Actual: " + hz.FormatDouble(-1.0 * bfgI.Frequency) + ", " + NumberOfCycles.ToString() + " cycles";
                    else
                        return "Actual: " + hz.FormatDouble(bfgI.Frequency) + ", " + NumberOfCycles.ToString() + " cycles";
            }
        }

        /// <summary>
        /// Gets or sets the desired frequency
        /// </summary>
        public double Frequency
        {
            get { return desiredFrequency; }
            set
            {
                desiredFrequency = value;
                regen_wave();
            }
        }

        /// <summary>
        /// Gets or sets the desired amplitude in dB
        /// </summary>
        public double Amplitude
        {
            get { return dBAmplitude; }
            set
            {
                dBAmplitude = value;

                // A resolution of 0 selects normalised scaling, where 0 dB gives a peak of 1.0;
                // otherwise 0 dB is half the code span, e.g. 16 bits gives floor(65535/2 × 1.0) =
                // 32767.
                if (this.DACResolution == 0)
                    bfgI.Amplitude = Math.Pow(10, this.dBAmplitude / 20.0) * Math.Pow(10.0, this.overallAmplitude / 20.0); //Now computes amplitude values given the desired.
                else
                    bfgI.Amplitude = Math.Floor((Math.Pow(2, this.DACResolution) - 1) / 2.0 * Math.Pow(10, this.dBAmplitude / 20.0) * Math.Pow(10.0, this.overallAmplitude / 20.0));
                    
                // Division happens after flooring, so with a divider of 2 a peak of 32767 becomes
                // 16383.5, not an integer code.
                bfgI.Amplitude = bfgI.Amplitude / ampDivider;
                bfgQ.Amplitude = bfgI.Amplitude;
            }
        }

        /// <summary>
        /// Gets or sets the overall amplitude in dB
        /// </summary>
        public double OverallAmplitude
        {
            get { return overallAmplitude; }
            set
            {
                overallAmplitude = value;
                // Re-running the Amplitude setter recomputes the linear peak from the stored dB
                // values and the new overall level.
                Amplitude = Amplitude;
            }
        }

        /// <summary>
        /// Gets or sets the desired phase
        /// </summary>
        public double Phase
        {
            get { return phase; }
            set
            {
                phase = value;
                bfgI.Phase = phase;

                if (desiredFrequency < 0)
                    bfgQ.Phase = phase + 90;
                else
                    bfgQ.Phase = phase - 90;
            }
        }

        /// <summary>
        /// Gets or sets the divider applied to the amplitude
        /// </summary>
        public int AmplitudeDivider
        {
            get { return ampDivider; }
            set
            {
                ampDivider = value;
                // Reapplies the amplitude so the new divider takes effect immediately.
                Amplitude = Amplitude;
            }
        }

        /// <summary>
        /// Gets or sets the desired waveform record length m
        /// </summary>
        public int RecordLength
        {
            get { return recordLen; }
            set
            {
                recordLen = value;
                regen_wave();
            }
        }

        /// <summary>
        /// Gets the actual number of cycles of wave in the record
        /// </summary>
        public int NumberOfCycles { get; private set; }

        /// <summary>
        /// Gets or sets the desired clock frequency (Fs)
        /// </summary>
        public double ClockFrequency
        {
            get { return clockFreq; }
            set
            {
                clockFreq = value;
                regen_wave();
            }
        }

        /// <summary>
        /// Gets whether or not the calculated data is valid (step at a time
        /// processes will tend to calculate invalid data for short periods)
        /// </summary>
        public bool Valid
        {
            get 
            {
                // Nyquist check: the tone must lie within ±Fs/2 and the clock must be positive.
                if ((clockFreq > 0) && (Math.Abs(desiredFrequency) <= clockFreq / 2.0))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// DAC resolution in bits
        /// </summary>
        public int DACResolution { get; set; } = 16;

        /// <summary>
        /// NCO Frequency offset
        /// </summary>
        public double NcoOffsetFreq { get; set; }

        /// <summary>
        /// NCO Frequency offset enabled flag
        /// </summary>
        public bool NcoOffsetFreqEnabled { get; set; }

        /// <summary>
        /// Gets or sets if even signal lengths should be used
        /// </summary>
        public bool AllowEvenSignals
        {
            // Write-only; changing it recomputes the snapped cycle count.
            set
            {
                allowEvenCycles = value;
                regen_wave();
            }
        }

        /// <summary>
        /// Returns the ISignal of the I signal
        /// </summary>
        public ISignal SignalI
        {
            get { return bfgI; }
        }

        /// <summary>
        /// Returns the ISignal of the Q signal
        /// </summary>
        public ISignal SignalQ
        {
            get { return bfgQ; }
        }

        // Public Methods ------------------------------------------------------
        /// <summary>
        /// Copies all the fields in src to dest and returns dest
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        /// <returns></returns>
        public OneTone Copy(OneTone src, OneTone dest)
        {
            dest.bfgI = new SineSignal { Frequency = src.bfgI.Frequency, Amplitude = src.bfgI.Amplitude, Phase = src.bfgI.Phase };
            dest.bfgQ = new SineSignal { Frequency = src.bfgQ.Frequency, Amplitude = src.bfgQ.Amplitude, Phase = src.bfgQ.Phase };
            dest.desiredFrequency = src.desiredFrequency;
            dest.NcoOffsetFreq = src.NcoOffsetFreq;
            dest.NcoOffsetFreqEnabled = src.NcoOffsetFreqEnabled;
            dest.phase = src.phase;
            dest.dBAmplitude = src.dBAmplitude;
            dest.overallAmplitude = src.overallAmplitude;
            dest.recordLen = src.recordLen;
            dest.NumberOfCycles = src.NumberOfCycles;
            dest.DACResolution = src.DACResolution;
            dest.clockFreq = src.clockFreq;
            dest.ampDivider = src.ampDivider;
            dest.allowEvenCycles = src.allowEvenCycles;
            return dest;
        }

        /// <summary>
        /// Returns a human friendly description of both the desired and actual
        /// signal
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.DesiredDetailsString + " (" + this.CalculatedDetailsString + ")";
        }

        // Private Methods -----------------------------------------------------
        /// <summary>
        /// (Re)generate the waveform
        /// </summary>
        private void regen_wave()
        {
            try
            {
                // Snaps to a whole number of cycles per record, e.g. 1 MHz at Fs 100 MHz with 4096
                // samples gives floor(40.96) = 40 cycles.
                double realCycles = Math.Floor(Math.Abs(this.desiredFrequency) / this.clockFreq * this.recordLen);
                // When even counts are disallowed, an even count is bumped to the next odd, e.g.
                // 40 becomes 41; 0 also becomes 1.
                if (!allowEvenCycles)
                    if ((realCycles % 2) == 0)
                        realCycles++;

                // The actual frequency is cycles/record × Fs, e.g. 41/4096 × 100 MHz ≈ 1.000977
                // MHz.
                this.bfgI.Frequency = realCycles / this.recordLen * this.clockFreq;
                this.bfgQ.Frequency = realCycles / this.recordLen * this.clockFreq;
                this.NumberOfCycles = (int)realCycles;
                // Re-derives the Q phase because the sign of the frequency may have changed since
                // Phase was set.
                if (desiredFrequency < 0)
                    bfgQ.Phase = phase + 90;
                else
                    bfgQ.Phase = phase - 90;
            }
            catch
            {
            }
        }
    }
}
