/*
 * Configures and assembles signals. Fluent setters fix the sample rate, real or complex output, DC
 * offset and coherency, and analog and digital generators are registered in two lists. Building
 * asks each analog generator for samples, sums them element by element, then adds the offset. For
 * a digital signal, the analog sum is quantized to the chosen bit width, and the digital
 * generators' integer outputs are added afterward. Generators receive the builder itself, so they
 * read its settings as they are at build time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DortaTor.VectorGeneration
{
    public class SignalBuilder : ISignalBuilder
    {
        public SignalBuilder()
        {
            // Defaults are coherent tone frequencies, real samples and a 1 Hz sample rate, so
            // frequencies are fractions of the sample rate until a rate is set.
            Coherency = SignalCoherency.Coherent;
            IsComplex = false;
            SampleRateHz = 1.0;
        }

        public double SampleRateHz { get; private set; }

        public SignalBuilder SetSampleRateHz(double sampleRateHz)
        {
            // Zero and negative rates throw and leave the previous rate in place.
            if (0.0 >= sampleRateHz)
            {
                throw new Exception("Sample rate must be a positive real value. Value supplied was " + sampleRateHz + ".");
            }

            SampleRateHz = sampleRateHz;
            return this;
        }

        public bool IsComplex { get; private set; }

        public SignalBuilder SetIsComplex(bool isComplex)
        {
            IsComplex = isComplex;
            return this;
        }

        public SignalBuilder SetIsComplex()
        {
            return SetIsComplex(true);
        }

        public double Offset { get; private set; }

        public SignalBuilder SetOffset(double offset)
        {
            Offset = offset;
            return this;
        }

        [Obsolete("Use Coherency")]
        public bool ForceCoherent
        {
            // Reports true for every mode other than NoCoherencyEnforced, including the odd-cycle
            // and even-cycle variants.
            get { return Coherency != SignalCoherency.NoCoherencyEnforced; }
        }

        public SignalCoherency Coherency { get; private set; }

        [Obsolete("Use SetCoherency")]
        public SignalBuilder SetForceCoherent(bool forceCoherent)
        {
            return SetCoherency(forceCoherent ? SignalCoherency.Coherent : SignalCoherency.NoCoherencyEnforced);
        }

        public SignalBuilder SetCoherency(SignalCoherency coherency)
        {
            Coherency = coherency;
            return this;
        }

        public ReadOnlyCollection<IAnalogSignalGenerator> AnalogSignalGenerators
        {
            // Each read wraps the live list in a new read-only view, so generators added later
            // show through a view obtained earlier.
            get { return new ReadOnlyCollection<IAnalogSignalGenerator>(_analogSignalGenerators); }
        }

        public SignalBuilder AddSignalGenerator(IAnalogSignalGenerator generator)
        {
            _analogSignalGenerators.Add(generator);
            return this;
        }

        public ReadOnlyCollection<IDigitalSignalGenerator> DigitalSignalGenerators
        {
            get { return new ReadOnlyCollection<IDigitalSignalGenerator>(_digitalSignalGenerators); }
        }

        public SignalBuilder AddSignalGenerator(IDigitalSignalGenerator generator)
        {
            _digitalSignalGenerators.Add(generator);
            return this;
        }

        public SignalBuilder ClearSignalGenerators()
        {
            _analogSignalGenerators.Clear();
            _digitalSignalGenerators.Clear();
            return this;
        }


        private readonly List<IAnalogSignalGenerator> _analogSignalGenerators = new List<IAnalogSignalGenerator>();

        private readonly List<IDigitalSignalGenerator> _digitalSignalGenerators = new List<IDigitalSignalGenerator>();

        private double[] GenerateAnalogSamples(uint numberOfSamples)
        {
            var arrayLength = IsComplex ? 2 * numberOfSamples : numberOfSamples;

            var generatedSamples = new double[arrayLength];

            foreach (var sigGenerator in AnalogSignalGenerators)
            {
                // Each generator must return at least arrayLength values in the same layout, or
                // the indexing below goes out of range.
                var samples = sigGenerator.GetSamples(this, numberOfSamples);

                for (var index = 0; index < arrayLength; index++)
                {
                    generatedSamples[index] += samples[index];
                }
            }

            if (Offset != 0.0)
            {
                for (var index = 0; index < arrayLength; index++)
                {
                    generatedSamples[index] += Offset;
                }
            }

            return generatedSamples;
        }

        private int[] GenerateDigitalSamples(uint numberOfSamples)
        {
            var arrayLength = IsComplex ? 2 * numberOfSamples : numberOfSamples;
            var genSamples = new int[arrayLength];

            foreach (var sigGenerator in DigitalSignalGenerators)
            {

                var samples = sigGenerator.GetSamples(this, numberOfSamples);

                for (var index = 0; index < arrayLength; index++)
                {
                    genSamples[index] += samples[index];
                }
            }

            return genSamples;
        }

        public AnalogSignal BuildAnalogSignal(uint numberOfSamples)
        {
            var generatedSamples = GenerateAnalogSamples(numberOfSamples);

            return IsComplex
                ? new ComplexAnalogSignal(generatedSamples, SampleRateHz)
                : new RealAnalogSignal(generatedSamples, SampleRateHz);
        }

        public DigitalSignal BuildDigitalSignal(uint numberOfSamples, uint numberOfBits, out bool isClipping)
        {
            // Zero counts are rejected here, although BuildAnalogSignal has no such check and
            // builds an empty signal.
            if (numberOfSamples == 0)
            {
                throw new Exception("Number of samples must be a positive integer. Value supplied was zero.");
            }

            if (numberOfBits == 0)
            {
                throw new Exception("Number of bits must be a positive integer. Value supplied was zero.");
            }

            // AnalogToDigital only ORs into this flag, so it must start false here.
            isClipping = false;

            var analogArray = GenerateAnalogSamples(numberOfSamples);

            var digitalArray = StaticMath.AnalogToDigital(numberOfBits, analogArray, ref isClipping);

            var digitalSamples = GenerateDigitalSamples(numberOfSamples);

            // Digital generator values are added after quantization, so they are not clamped and
            // do not affect isClipping.
            for (var index = 0; index < digitalSamples.Length; index++)
            {
                digitalArray[index] += digitalSamples[index];
            }

            return IsComplex
                ? new ComplexDigitalSignal(digitalArray, SampleRateHz, numberOfBits)
                : new RealDigitalSignal(digitalArray, SampleRateHz, numberOfBits);
        }
    }
}
