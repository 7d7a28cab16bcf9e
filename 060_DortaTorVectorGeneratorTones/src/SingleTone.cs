using System;
using NationalInstruments.Analysis.SignalGeneration;   // For BasicFunctionGenerator
namespace DortaTor.Vector.Generator.Tones
{
    // basic function generator
    internal interface IBasicFunctionGenerator
    {
        string Name { get; }
        double RelativePhase { get; set; }
        double DesiredFrequency { get; set; }
        double Frequency { get; }
        double Amplitude { get; set; }
        double SampleRate { get; set; }
        double Offset { get; set; }
        int NumberOfSamples { get; set; }
        int NumberOfCycles { get; }
        bool AllowEvenNumberOfCycles { get; set; }
        bool Unsigned { get; set; }
        int Resolution { get; set; }
        ScalingMode ScalingMode { get; set; }
        double[] GenerateI();
        double[] GenerateQ();
    }
    public enum ScalingMode
    {
        /// <summary>
        /// User has the same value as Fractional, so every check against Fractional also matches
        /// User.
        /// </summary>
        Fractional,
        Resolution,
        // The square and triangle generators call the fractional scaling User.
        User = Fractional
    }
    public class SingleTone : IBasicFunctionGenerator
    {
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
        /// <summary>
        /// The wrapped sine generator that the setters below keep in step with the fields, so it is
        /// ready whenever GenerateI or GenerateQ runs.
        /// </summary>
        private BasicFunctionGenerator bfg = new BasicFunctionGenerator(BasicFunctionGeneratorSignal.Sine);
        private int resolution = 16;
        private ScalingMode scalingMode = ScalingMode.Resolution;
        public string Name { get { return "Single Tone"; } }
        public double RelativePhase
        {
            get { return relativePhase; }
            set { relativePhase = value; }
        }
        public double DesiredFrequency
        {
            get { return desiredFrequency; }
            set { desiredFrequency = value; RefreshActualFrequency(); }
        }
        public double Frequency { get { return actualFrequency; } }
        public double Amplitude
        {
            get { return amplitude; }
            set
            {
                amplitude = value;
                // Amplitude is in dB and becomes a linear gain of 10^(dB/20), times 1 in
                // fractional mode or times floor((2^resolution−1)/2) otherwise; at 16 bits, 0 dB
                // gives 32767 and −6 dB about 16422.
                if (scalingMode == ScalingMode.Fractional)
                    bfg.Amplitude = 1 * Math.Pow(10, amplitude / 20);
                else
                    bfg.Amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, amplitude / 20);
            }
        }
        public double SampleRate
        {
            get { return sampleRate; }
            set { sampleRate = value; bfg.SamplingRate = value; RefreshActualFrequency(); }
        }
        public double Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                // Unsigned output moves the offset up to mid-scale, (2^resolution−1)/2, which is
                // 32767.5 at 16 bits.
                if (unsigned)
                    bfg.Offset = offset + (Math.Pow(2, resolution) - 1) / 2;
                else
                    bfg.Offset = offset;
            }
        }
        public int NumberOfSamples
        {
            get { return numberOfSamples; }
            set { numberOfSamples = value; bfg.NumberOfSamples = value; RefreshActualFrequency(); }
        }
        public int NumberOfCycles { get { return cycleCount; } }
        public bool AllowEvenNumberOfCycles
        {
            get { return allowEvenCycleCount; }
            set { allowEvenCycleCount = value; RefreshActualFrequency(); }
        }
        public bool Unsigned
        {
            get { return unsigned; }
            // Applies the same mid-scale rule as the Offset setter when the flag changes.
            set { unsigned = value; if (unsigned)bfg.Offset = offset + (Math.Pow(2, resolution) - 1) / 2; else bfg.Offset = offset; }
        }
        public int Resolution
        {
            get { return resolution; }
            set
            {
                // Amplitude and offset are recomputed because the full-scale value and the
                // unsigned mid-scale depend on the resolution.
                resolution = value;
                Offset = offset;
                if (scalingMode == ScalingMode.Fractional)
                    bfg.Amplitude = 1 * Math.Pow(10, amplitude / 20);
                else
                    bfg.Amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, amplitude / 20);
            }
        }
        public ScalingMode ScalingMode
        {
            get { return scalingMode; }
            set
            {
                scalingMode = value;
                if (scalingMode == ScalingMode.Fractional)
                    bfg.Amplitude = 1 * Math.Pow(10, amplitude / 20);
                else
                    bfg.Amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, amplitude / 20);
            }
        }
        public double[] GenerateI()
        {
            // Reset restarts the generator so each record begins at the phase set here.
            bfg.Reset();
            bfg.Phase = relativePhase;
            return bfg.Generate();
        }
        public double[] GenerateQ()
        {
            bfg.Reset();
            // The generator always runs at the absolute frequency, so the sign is carried by
            // whether Q lags or leads I: −90° for a positive frequency, +90° for a negative or
            // zero one.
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
                // Rounds down to a whole number of cycles in the record; for example, 1000 Hz at
                // 48000 S/s over 1024 samples gives floor(21.33) = 21 cycles, and therefore
                // 984.375 Hz.
                double cycles = Math.Floor((Math.Abs(desiredFrequency) / sampleRate) * numberOfSamples);
                // An even count is raised to the next odd one unless even counts are allowed, so
                // 20 becomes 21.
                if (allowEvenCycleCount == false && (cycles % 2) == 0)
                    cycles += 1;
                actualFrequency = (cycles / numberOfSamples) * sampleRate;
                // The work above uses the magnitude, and the requested sign is put back here.
                if (desiredFrequency < 0)
                    actualFrequency *= (-1);
                cycleCount = (int)cycles;
                bfg.Frequency = Math.Abs(actualFrequency);
            }
            catch
            {
                // Any failure is rethrown as ArgumentException without the original exception.
                throw new System.ArgumentException("Actual frequency could not be calculated!");
            }
        }
    }
}
