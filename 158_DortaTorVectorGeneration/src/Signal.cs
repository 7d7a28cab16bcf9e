/*
 * Wraps generated sample arrays with their sample rate. The types split along two axes: analog
 * (double) versus digital (int, with a bit count), and real versus complex. Complex signals keep
 * one interleaved array I0,Q0,I1,Q1,… and expose the in-phase and quadrature parts as separately
 * extracted arrays.
 */
namespace DortaTor.VectorGeneration
{
    public abstract class RealSignal<T> : Signal<T>
    {
        public RealSignal(T[] samples, double sampleRateHz)
        {
            Samples = samples;
            SampleRateHz = sampleRateHz;
        }

        /// <summary>
        /// The array is stored as given. The private setter means only the constructor assigns it.
        /// </summary>
        public T[] Samples { get; private set; }

        public int Length
        {
            get { return Samples.Length; }
        }

        public double SampleRateHz { get; }
    }

    public class RealAnalogSignal : RealSignal<double>, AnalogSignal
    {
        public RealAnalogSignal(double[] samples, double sampleRateHz)
            : base(samples, sampleRateHz)
        {
        }
    }

    public class RealDigitalSignal : RealSignal<int>, DigitalSignal
    {
        public uint NumberOfBits { get; }

        public RealDigitalSignal(int[] samples, double sampleRateHz, uint numberOfBits)
            : base(samples, sampleRateHz)
        {
            NumberOfBits = numberOfBits;
        }
    }

    public abstract class ComplexInterleavedSignal<T> : RealSignal<T>
    {
        private T[] _inPhaseSamples;

        private T[] _quadratureSamples;

        public T[] InPhaseSamples
        {
            get
            {
                // Extracted once on first read and cached, so later edits to the Samples array are
                // not reflected. With an odd Length the last element is dropped: 5 samples give 2
                // in-phase values, from indices 0 and 2.
                if (_inPhaseSamples == null)
                {
                    _inPhaseSamples = new T[Length/2];
                    for (var i = 0; i < Length / 2; i++)
                    {
                        _inPhaseSamples[i] = Samples[2*i];
                    }
                }

                return _inPhaseSamples;
            }
        }

        public T[] QuadratureSamples
        {
            get
            {
                if (_quadratureSamples == null)
                {
                    _quadratureSamples = new T[Length / 2];
                    for (var i = 0; i < Length / 2; i++)
                    {
                        // Odd indices hold quadrature values; for 6 samples these are indices 1, 3
                        // and 5.
                        _quadratureSamples[i] = Samples[2 * i + 1];
                    }
                }

                return _quadratureSamples;
            }
        }

        public ComplexInterleavedSignal(T[] samples, double sampleRateHz) : base(samples, sampleRateHz)
        {
        }
    }

    public class ComplexAnalogSignal : ComplexInterleavedSignal<double>, AnalogSignal
    {
        public ComplexAnalogSignal(double[] samples, double sampleRateHz) : base(samples, sampleRateHz)
        {
        }
    }

    public class ComplexDigitalSignal : ComplexInterleavedSignal<int>, DigitalSignal
    {
        public uint NumberOfBits { get; }

        public ComplexDigitalSignal(int[] samples, double sampleRateHz, uint numberOfBits) : base(samples, sampleRateHz)
        {
            NumberOfBits = numberOfBits;
        }
    }
}
