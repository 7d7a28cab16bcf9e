/*
 * Turns time-domain sample arrays into amplitude and phase spectra, and supplies the pluggable
 * pieces an FFT analysis draws on: fundamental tone finders, a frequency transformer, spur cone
 * and largest-spur finders, carrier, inconstant error and distortion figures, and two cosine-sum
 * windows. AveragingAmplitudeSpectrumProvider keeps a queue of captures, hands each untransformed
 * one to an FFTWAmplitudeSpectrumProvider in parallel, then averages the spectra bin by bin and
 * caches the mean until new data arrives. FFTWAmplitudeSpectrumProvider windows its samples once
 * and runs the real or complex transform; for spectra symmetric about DC it swaps the two halves.
 * Warnings raised while enqueuing or changing settings are held back and passed to the analysis on
 * the next spectrum rebuild. The calculators read everything through the analysis wrapper passed
 * to them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// One queued capture: Data holds the time-domain samples until IsTransformed is set, after
    /// which it holds that capture's amplitude spectrum, while SampleCount keeps the original
    /// sample count used to check later captures.
    /// </summary>
    class Dataset
    {
        public double[]
            Data { get; set; }
        public long
            SampleCount { get; set; }

        public bool
            IsTransformed { get; set; }
    }

    /// <summary>
    /// Averages amplitude spectra of successive captures; every capture must share the oldest one's
    /// sample count, and the cached average is dropped whenever data is added.
    /// </summary>
    public class AveragingAmplitudeSpectrumProvider : IAmplitudeSpectrumProvider
    {
        public AveragingAmplitudeSpectrumProvider()
        {

        }

        public AveragingAmplitudeSpectrumProvider(IBufferProvider<double> bufferProvider)
        {
            BufferProvider = bufferProvider;
        }

        public IBufferProvider<double> BufferProvider { get; set; }

        /// <summary>
        /// Cached mean spectrum; null means it must be rebuilt on the next GetAmplitudeSpectrum
        /// call.
        /// </summary>
        private double[] amplitudeSpectrum;
        private bool useCgScale;
        private IWindowingRoutine windowingRoutine;

        /// <summary>
        /// Oldest capture first; index 0 is the reference for sample-count checks and the end
        /// trimmed by the length-limited enqueue.
        /// </summary>
        private List<Dataset> dataQueue = new List<Dataset>();
        /// <summary>
        /// Warnings collected where no analysis is at hand to report them to, flushed on the next
        /// spectrum rebuild.
        /// </summary>
        private List<Warning> deferredWarnings = new List<Warning>();

        public bool PreserveData { get; set; }

        /// <summary>
        /// Changing the window drops the leading transformed captures, because their stored spectra
        /// were made with the previous window and their samples are gone; captures not yet
        /// transformed pick up the new window.
        /// </summary>
        public IWindowingRoutine WindowingRoutine
        {
            get { return windowingRoutine; }
            set
            {
                if(windowingRoutine != value)
                {
                    windowingRoutine = value;

                    //we need to clean up the transformed data since it
                    //was windowed with the old FFT
                    CleanUpTransformed();
                }

            }
        }

        /// <summary>
        /// Same rule as WindowingRoutine: spectra transformed under the old scaling would not match
        /// new ones, so they are discarded.
        /// </summary>
        public bool UseCgScale
        {
            get
            {
                return useCgScale;
            }

            set
            {
                if(useCgScale != value)
                {
                    useCgScale = value;
                    //we need to clean up the transformed data since it
                    //was windowed with the old FFT
                    CleanUpTransformed();
                }
            }
        }

        public int EnqueuedCount => dataQueue.Count;

        /// <summary>
        /// Compares against the oldest capture's sample count: a shorter capture clears the whole
        /// queue and becomes the new reference, a longer one is cut down to the reference length.
        /// For example, with 1024-sample captures queued, a 2048-sample array is truncated to its
        /// first 1024 samples, while a 512-sample array empties the queue and starts a new average.
        /// </summary>
        public void EnqueueTimeDomainData(double[] timeDomainData)
        {
            Dataset previous = dataQueue.FirstOrDefault();
            if(previous != null)
            {
                if (previous.SampleCount > timeDomainData.Length)
                {
                    deferredWarnings.Add(new Warning.AveragingFFTDataResetSampleCountChangedWarning("Averaging FFT: Data Reset! Time domain data must the same or greater number of samples and the same sample rate to be averaged!"));
                    dataQueue.Clear();

                }
                else if (previous.SampleCount < timeDomainData.Length)
                {
                    // Array.Resize allocates a new shortened array, so the caller's original array
                    // keeps all its samples.
                    Array.Resize(ref timeDomainData, (int)previous.SampleCount);
                    deferredWarnings.Add(new Warning.AveragingFFTSampleCountTruncatedWarning("Averaging FFT: Samples Truncated. Time domain data contained more samples than previous data enqueued!"));
                }

            }

            // SampleCount is recorded after any truncation and stays valid after Data is replaced
            // by the spectrum.
            dataQueue.Add(new Dataset { Data = timeDomainData, SampleCount = timeDomainData.Length, IsTransformed = false });
            //invalidate our calculated spectrum...
            amplitudeSpectrum = null;
        }

        /// <summary>
        /// Enqueues, then drops the oldest captures until at most maxQueueLength remain, giving a
        /// moving average; with a limit of 4 and a fifth capture added, the first one is removed.
        /// </summary>
        public void EnqueueTimeDomainData(double[] timeDomainData, int maxQueueLength)
        {
            EnqueueTimeDomainData(timeDomainData);

            while (dataQueue.Count > maxQueueLength)
            {
                dataQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Rebuilds only when the cache was cleared; otherwise returns the same array instance as
        /// the previous call, so callers share it.
        /// </summary>
        public double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            if (amplitudeSpectrum == null)
            {
                // Held warnings are reported once, through this analysis, then forgotten.
                deferredWarnings.ForEach(fftAnalysis.Warn);
                deferredWarnings.Clear();

                double[] result = null;

                // Each untransformed capture is transformed independently and writes only its own
                // Dataset, so the work runs in parallel; captures transformed on an earlier call
                // are reused as they are.
                Parallel.ForEach(dataQueue, (dataset) =>
                {
                    if (!dataset.IsTransformed)
                    {
                        // PreserveData is passed on, so when it is false the window is applied to
                        // the enqueued array itself.
                        FFTWAmplitudeSpectrumProvider spectrum = new FFTWAmplitudeSpectrumProvider(
                            dataset.Data, BufferProvider, false)
                        {
                            PreserveData = this.PreserveData,
                            UseCgScale = this.UseCgScale,
                            WindowingRoutine = this.WindowingRoutine
                        };


                        dataset.Data = spectrum.GetAmplitudeSpectrum(fftAnalysis);
                        dataset.IsTransformed = true;
                    }
                });



                if (dataQueue.Count > 0)
                {

                    // The first spectrum is cloned so summing into result does not alter the
                    // stored spectrum; its length sets how many bins are averaged.
                    result = (double[])dataQueue[0].Data.Clone();

                    var length = result.Length;

                    //sum all the rest...
                    foreach (var dataset in dataQueue.Skip(1))
                    {
                        for (int i = 0; i < length; i++)
                        {
                            result[i] += dataset.Data[i];
                        }
                    }

                    //divide by the total count..
                    for (int i = 0; i < length; i++)
                    {
                        // Mean per bin; for example three captures with a bin at 2, 4 and 6 give
                        // 12 / 3 = 4. With an empty queue the result and the cache stay null.
                        result[i] /= dataQueue.Count;
                    }
                }

                amplitudeSpectrum = result;
            }

            return amplitudeSpectrum;
        }

        /// <summary>
        /// Removes captures from the front while they are transformed; since new captures are
        /// appended untransformed after a rebuild, this takes away the transformed block and keeps
        /// those still waiting for a transform.
        /// </summary>
        void CleanUpTransformed()
        {
            Dataset dataset;

            int i = 0;
            while ((dataset = dataQueue.FirstOrDefault()) != null && dataset.IsTransformed)
            {
                dataQueue.RemoveAt(0);
                i++;
            }

            // The warning is raised only when at least one spectrum was discarded, and it reaches
            // the analysis at the next rebuild.
            if(i >0)
            {
                deferredWarnings.Add(new Warning.AveragingFFTDataLossWindowChangedWarning(
                    $"Averaging FFT: Data History Loss! Window function changed, {i} previous FFTs have been lost."));
            }
        }
    }

    /// <summary>
    /// Detects fundamentals as the strongest bins of the spectrum, one after another, excluding DC
    /// and every tone already found.
    /// </summary>
    public class HighestBinFundamentalTonesProvider : IFundamentalTonesProvider
    {
        int numberOfTones { get; set; }

        public HighestBinFundamentalTonesProvider(int numberOfTones)
        {
            this.numberOfTones = numberOfTones;
        }

        /// <summary>
        /// Returns numberOfTones frequencies in the order found, strongest first, each converted
        /// from a bin location to a frequency and then through InverseTransform to the
        /// untransformed frequency; with numberOfTones 0 it returns an empty array.
        /// </summary>
        public double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis)
        {
            double[] result = new double[numberOfTones];

            List<ISpur> dict = new System.Collections.Generic.List<ISpur>();
            // DC is excluded up front so a large DC term is never taken as a tone.
            dict.Add(new AmplitudelessSpur(fftAnalysis, fftAnalysis.DCFrequency, "Temp DC Spur", SpurTypes.DC));

            for (int i = 0; i < numberOfTones; i++)
            {

                int bin = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, dict.ToArray());
                var toneSpur = new AmplitudelessSpur(fftAnalysis, bin, "Temp", SpurTypes.Fundamental);
                var toneFrequency = fftAnalysis.BinLocationToFrequency(bin);

                var untransformedToneFrequency = fftAnalysis.InverseTransform(toneFrequency);

                result[i] = untransformedToneFrequency;

                // Adding the found tone to the exclusion list makes the next pass find the next
                // strongest bin.
                dict.Add(toneSpur);

                if (fftAnalysis.IsComplex)
                {
                    //If our fft is double sided, we need to include the mirror since it is inplicit
                    dict.Add(new AmplitudelessSpur(fftAnalysis, fftAnalysis.TransformFrequency(-untransformedToneFrequency), "Temp", SpurTypes.Fundamental));
                }

            }

            return result;
        }
    }

    /// <summary>
    /// Computes one capture's spectrum on first request and caches it; amplitude and phase come
    /// from the same transform pass.
    /// </summary>
    public class FFTWAmplitudeSpectrumProvider : IPhaseSpectrumProvider, IAmplitudeSpectrumProvider
    {
        private double[] timeDomainData;
        private double[] amplitudeSpectrum;
        private double[] phaseSpectrum;
        private bool getPhaseSpectrum;
        private IBufferProvider<double> bufferProvider;

        public FFTWAmplitudeSpectrumProvider(double[] timeDomainData, bool getPhaseSpectrum = false)
            : this(timeDomainData, null, getPhaseSpectrum)
        {

        }

        public FFTWAmplitudeSpectrumProvider(double[] timeDomainData, IBufferProvider<double> bufferProvider, bool getPhaseSpectrum = false)
        {
            this.timeDomainData = timeDomainData;
            this.getPhaseSpectrum = getPhaseSpectrum;
            this.bufferProvider = bufferProvider;
        }

        public bool PreserveData { get; set; }

        public IWindowingRoutine WindowingRoutine { get; set; }

        /// <summary>
        /// Keeps the window from being applied a second time when GetSpectrum runs again for the
        /// phase spectrum.
        /// </summary>
        private bool wasWindowed = false;

        public bool UseCgScale { get; set; }

        public double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            if (amplitudeSpectrum == null)
            {
                GetSpectrum(fftAnalysis);
            }

            return amplitudeSpectrum;
        }

        /// <summary>
        /// If the amplitude spectrum was computed earlier without phase, phaseSpectrum is still
        /// null here, so the transform runs again; wasWindowed stops the samples from being
        /// windowed twice.
        /// </summary>
        public double[] GetPhaseSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            //make sure that GetSpectrum() populates the phase spectrum...
            getPhaseSpectrum = true;

            if (phaseSpectrum == null)
            {
                GetSpectrum(fftAnalysis);
            }

            return phaseSpectrum;
        }

        private void GetSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            // With PreserveData set, the samples are cloned before windowing so the array passed
            // to the constructor is left untouched; otherwise it is modified in place.
            if (WindowingRoutine != null && !wasWindowed)
            {
                if (PreserveData)
                {
                    timeDomainData = (double[])timeDomainData.Clone();
                }

                WindowingRoutine.ApplyWindow(timeDomainData, fftAnalysis.IsComplex, UseCgScale);
                wasWindowed = true;
            }

            if (fftAnalysis.IsComplex)
            {
                if (getPhaseSpectrum)
                {
                    // Complex input is interleaved real and imaginary values, so N array entries
                    // hold N / 2 complex samples and the phase array gets one entry per complex
                    // sample.
                    phaseSpectrum = new double[timeDomainData.Length / 2];
                    amplitudeSpectrum = FourierTransforms.ComplexFFTW(timeDomainData, phaseSpectrum, bufferProvider);
                }
                else
                {
                    amplitudeSpectrum = FourierTransforms.ComplexFFTW(timeDomainData, null, bufferProvider);
                }
            }
            else
            {
                if (getPhaseSpectrum)
                {
                    // Real input gets a phase array of the full sample length.
                    phaseSpectrum = new double[timeDomainData.Length];
                    amplitudeSpectrum = FourierTransforms.RealFFTW(timeDomainData, phaseSpectrum, bufferProvider);
                }
                else
                {
                    amplitudeSpectrum = FourierTransforms.RealFFTW(timeDomainData, null, bufferProvider);
                }

            }//end of if then else

            // Swaps the lower and upper halves, moving bin 0 to the middle; for a length of 8,
            // bins 0..3 trade places with bins 4..7. The phase array, when present, is swapped the
            // same way so amplitude and phase bins stay paired.
            if (fftAnalysis.SpectrumSymmetry == Symmetries.SymmetricAboutDC)
            {
                var length = amplitudeSpectrum.Length;
                var half = length / 2;

                double tempAmplitudeStorage = 0.0;
                double tempPhaseStorage = 0.0;

                for (int i = 0; i < half; i++)
                {
                    tempAmplitudeStorage = amplitudeSpectrum[i];
                    amplitudeSpectrum[i] = amplitudeSpectrum[i + half];
                    amplitudeSpectrum[i + half] = tempAmplitudeStorage;

                    if (getPhaseSpectrum)
                    {
                        tempPhaseStorage = phaseSpectrum[i];
                        phaseSpectrum[i] = phaseSpectrum[i + half];
                        phaseSpectrum[i + half] = tempPhaseStorage;
                    }
                }
            }//end of if then
        }//end of get spectrum method
    }

    /// <summary>
    /// Returns the configured tones; each call hands out a fresh clone, so changes by a caller do
    /// not reach the stored array.
    /// </summary>
    public class FixedFundamentalTonesProvider : IFundamentalTonesProvider
    {
        double[] fundamentalTones { get; set; }

        public FixedFundamentalTonesProvider(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;
        }

        public double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis)
        {
            return (fundamentalTones.Clone() as double[]);
        }
    }

    public class MirrorImageFundamentalTonesProvider : IFundamentalTonesProvider
    {
        double[] fundamentalTones { get; set; }

        public MirrorImageFundamentalTonesProvider(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;
        }

        /// <summary>
        /// For each configured tone, reads the bin at the transformed positive and negative
        /// frequency and keeps whichever sign has the larger bin; for a tone of 10 whose bin at -10
        /// is larger, the result holds -10. Ties keep the positive value.
        /// </summary>
        public double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis)
        {
            var result = (fundamentalTones.Clone() as double[]);

            for (int i = 0; i < result.Length; i++)
            {
                double ft = result[i];
                double positiveMirrorBinValue = fftAnalysis.GetBinValue(fftAnalysis.FrequencyToBinLocation(fftAnalysis.TransformFrequency(ft)));
                double negativeMirrorBinValue = fftAnalysis.GetBinValue(fftAnalysis.FrequencyToBinLocation(fftAnalysis.TransformFrequency(-ft)));

                if (negativeMirrorBinValue > positiveMirrorBinValue)
                {
                    result[i] = -ft;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Largest spur when only DC is known: the strongest bin outside DC, wrapped in a new Spur with
    /// no type.
    /// </summary>
    public class NoiseOnlyLargestSpurCalc<T> : ILargestSpurCalc<T> where T : IFFTAnalysisWrapper
    {
        public Spur Calculate(T fftAnalysis)
        {
            int idx = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, new ISpur[] { fftAnalysis.DCSpur });

            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(idx), "Largest Spur", SpurTypes.None);
        }
    }

    /// <summary>
    /// Maps frequencies linearly: forward multiplies then adds postMix, inverse undoes it; with
    /// multiplier 2 and postMix 100, 10 maps to 120 and back to 10. A multiplier of zero makes the
    /// inverse divide by zero.
    /// </summary>
    public class MultiplyAndMixFrequencyTransformer : IFrequencyTransformer
    {
        public MultiplyAndMixFrequencyTransformer(double _multiplier, double _postMix)
        {
            multiplier = _multiplier;
            postMix = _postMix;
        }

        double multiplier { get; }

        double postMix { get; }

        public double Transform(double frequency)
        {
            return (frequency * multiplier) + postMix;
        }

        public double InverseTransform(double transformedFrequency)
        {
            return (transformedFrequency - postMix) / multiplier;
        }
    }

    /// <summary>
    /// Carrier amplitude as the strongest fundamental; Max throws InvalidOperationException when
    /// there are no fundamentals.
    /// </summary>
    public class GreatestToneCarrierWaveAmplitudeCalc : IPerformanceSpecCalc<IHasSpurs>
    {
        public string Label { get => "Carrier Wave Amplitude (Raw)"; }

        public double Calculate(IHasSpurs fftAnalysis)
        {
            return fftAnalysis.Fundamentals.Max(s => fftAnalysis.CalculateSpurAmplitude(s));
        }
    }

    public class LeastToneCarrierWaveAmplitudeCalc : IPerformanceSpecCalc<IHasSpurs>
    {
        public string Label { get => "Carrier Wave Amplitude (Raw)"; }

        /// <summary>
        /// Carrier amplitude as the weakest fundamental; with no fundamentals double.MaxValue is
        /// returned.
        /// </summary>
        public double Calculate(IHasSpurs fftAnalysis)
        {
            double result = double.MaxValue;

            foreach (var spur in fftAnalysis.Fundamentals)
            {
                if (fftAnalysis.CalculateSpurAmplitude(spur) < result)
                {
                    result = fftAnalysis.CalculateSpurAmplitude(spur);
                }
            }

            return result;
        }
    }

    public class NToneCarrierWaveAmplitudeCalc : IPerformanceSpecCalc<IHasSpurs>
    {
        public string Label { get { return "Carrier Wave Amplitude (Raw)"; } }

        /// <summary>
        /// Carrier amplitude as the sum over all fundamentals; zero when there are none.
        /// </summary>
        public double Calculate(IHasSpurs fftAnalysis)
        {
            double sum = 0.0;

            foreach (var spur in fftAnalysis.Fundamentals)
            {
                sum += fftAnalysis.CalculateSpurAmplitude(spur);
            }

            return sum;
        }
    }

    public class InconstantErrorCalc<T> : IPerformanceSpecCalc<T> where T : IHasKnownCarrierWave
    {
        public string Label => "Inconstant Error";

        /// <summary>
        /// Sums every bin the spectrum iterator visits except DC, divides by the window scale
        /// compensation, and subtracts the raw carrier amplitude.
        /// </summary>
        public double Calculate(T fftAnalysis)
        {
            double inconstantErrorSum = 0;

            // DC bins are silenced first so they stay out of the sum, and their values are kept
            // for restoring.
            var dcSavedAmplitudes = SpectralAnalysis.SilenceBins(new ISpur[] { fftAnalysis.DCSpur }, fftAnalysis.AmplitudeSpectrum);

            foreach (var binIndex in fftAnalysis.SpectrumIterator)
            {
                inconstantErrorSum += fftAnalysis.GetBinValue(binIndex);
            }

            inconstantErrorSum /= fftAnalysis.WindowScaleCompensation;

            // The DC values saved above are restored once the sum has been taken.
            var restored = SpectralAnalysis.RestoreBins(dcSavedAmplitudes, fftAnalysis.AmplitudeSpectrum);

            return inconstantErrorSum - fftAnalysis.CarrierWaveAmplitudeRaw;
        }
    }

    public class BasicTHDCalc<T> : IPerformanceSpecCalc<T> where T : IHasSpurs
    {
        public string Label => "Total Harmonic Distortion";

        /// <summary>
        /// Sums raw amplitudes of spurs that are concrete Spur objects, not fundamentals and not at
        /// exactly the DC frequency; entries of other ISpur types are skipped by OfType.
        /// </summary>
        public double Calculate(T fftAnalysis)
        {
            double total = 0;

            foreach (var spur in fftAnalysis.Spurs.OfType<Spur>())
            {
                if ((SpurTypes.Fundamental != spur.Type) && (fftAnalysis.DCFrequency != spur.Frequency))
                {
                    total += spur.AmplitudeRaw;
                }
            }

            return total;
        }
    }

    public class HasSpursLargestSpurCalc<T> : ILargestSpurCalc<T> where T : IHasSpurs
    {
        /// <summary>
        /// Excludes DC and all fundamentals, finds the strongest remaining bin, and returns the
        /// first known spur whose LeftBin..RightBin band contains it; only if none does is a new
        /// untyped Spur made at that bin.
        /// </summary>
        public Spur Calculate(T fftAnalysis)
        {
            var spurs = new ISpur[fftAnalysis.Fundamentals.Length + 1];

            spurs[0] = fftAnalysis.DCSpur;
            fftAnalysis.Fundamentals.CopyTo(spurs, 1);

            int idx = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, spurs);

            foreach (var spur in fftAnalysis.Spurs)
            {
                if (spur.LeftBin <= idx && idx <= spur.RightBin)
                {
                    return spur as Spur;
                }
            }

            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(idx), "Largest Spur", SpurTypes.None);
        }
    }

    public class WorstOtherCalc<T> where T : IHasSpurs
    {
        public string Label => "Worst Other";

        /// <summary>
        /// Strongest bin outside every known spur band, reported as a new untyped Spur.
        /// </summary>
        public Spur Calculate(T fftAnalysis)
        {
            int idx = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, fftAnalysis.SpursWithoutAmplitudes);
            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(idx), "Worst Other", SpurTypes.None);
        }
    }

    public class SpectralSpreadingSpurAmplitudeCalc<T> : ISpurAmplitudeCalc<T> where T : IHasNoiseConcept
    {
        private uint spectralSpreadingRadius { get; }

        public SpectralSpreadingSpurAmplitudeCalc(uint spectralSpreadingRadius)
        {
            this.spectralSpreadingRadius = spectralSpreadingRadius;
        }

        /// <summary>
        /// The cone is the center bin plus and minus the radius; a center of 100 with radius 2
        /// gives bins 98 through 102, and a center of 1 gives a leftBin of -1.
        /// </summary>
        public void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin)
        {
            leftBin = spur.CenterBin - (int)spectralSpreadingRadius;
            rightBin = spur.CenterBin + (int)spectralSpreadingRadius;
        }
    }

    /// <summary>
    /// Wraps a spectrum computed elsewhere; GetAmplitudeSpectrum returns that same array whatever
    /// analysis or window settings are given.
    /// </summary>
    public class TrivialAmplitudeSpectrumProvider : IAmplitudeSpectrumProvider
    {
        double[] amplitudeSpectrum { get; }
        public bool PreserveData { get; set; }

        public IWindowingRoutine WindowingRoutine { get; set; }

        public bool UseCgScale { get; set; }

        public double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            return amplitudeSpectrum;
        }

        public TrivialAmplitudeSpectrumProvider(double[] alreadyCalculatedAmplitudeSpectrum)
        {
            amplitudeSpectrum = alreadyCalculatedAmplitudeSpectrum;
        }
    }

    // http://www.dsprelated.com/freebooks/sasp/Blackman_Window.html
    // https://en.wikipedia.org/wiki/Window_function (subsection of equations)
    // https://en.wikipedia.org/wiki/Window_function#Blackman_window

    /// <summary>
    /// Blackman Windowing Function
    /// 
    /// Bins to exclude near the tone of interest: 2
    /// 
    /// Coherent gain (in linear units): 0.42
    /// 
    /// Equivalent noise bandwidth (in bins): 1.726757
    /// </summary>
    public class Blackman : WindowingRoutineBase
    {
        /// <summary>
        /// Passing a builder also sets its spectral spreading radius to 2, matching
        /// SpectralSpreadingRadius below.
        /// </summary>
        public Blackman(FourierAnalysisBuilder builder)
        {
            builder.SpectralSpreadingRadius(2);
        }

        public Blackman()
        {
        }

        /// <summary>
        /// Applies the three-term cosine sum 0.42 - 0.5 cos(p) + 0.08 cos(2p), times the scale
        /// factor, with p stepping 2π/N per sample from 0. At p = 0 the weight is 0.42 - 0.5 + 0.08
        /// = 0, so the first sample is zeroed; at the midpoint p = π it is 1.0 times the scale
        /// factor.
        /// </summary>
        protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale)
        {
            double a0 = GetScaleFactor(useCgScale);
            double a1 = -0.5;
            double a2 = 0.08;

            // For the complex FFTW case the windowing must be applied to the real and imaginary parts...
            int numSamples = isComplex ? length / 2 : length;

            // For complex data N counts sample pairs, so the window spans the pairs, not the raw
            // array entries.
            double fractionOfPeriod = TwoPI / numSamples;

            double phase = 0;

            if (isComplex)
            {
                for (int i = 0; i < numSamples; i++)
                {
                    double window = (0.42 + a1 * Math.Cos(1 * phase) + a2 * Math.Cos(2 * phase)) * a0;

                    // Real and imaginary parts of a pair get the same weight.
                    sampleData[i * 2] *= window;

                    sampleData[(i * 2) + 1] *= window;

                    phase += fractionOfPeriod;
                }
            }
            else
            {
                for (int i = 0; i < numSamples; i++)
                {
                    sampleData[i] *= (0.42 + a1 * Math.Cos(1 * phase) + a2 * Math.Cos(2 * phase)) * a0;
                    phase += fractionOfPeriod;
                }
            }
        }

        public override string Name => "Blackman";

        public override uint SpectralSpreadingRadius => 2;

        public override double CoherentGainLinear => 0.42;

        public override double EquivalentNoiseBandwidth => 1.726757;
    }


    /// <summary>
    /// Blackman-Harris Windowing Function, or "Hanning Cubed"
    /// 
    /// Bins to exclude near the tone of interest: 2
    /// 
    /// Coherent gain (in linear units): 0.42323
    /// 
    /// Equivalent noise bandwidth (in bins): 1.708538
    /// </summary>
    public class BlackmanHarris : WindowingRoutineBase
    {
        /// <summary>
        /// Like Blackman, passing a builder sets its spectral spreading radius to 2.
        /// </summary>
        public BlackmanHarris(FourierAnalysisBuilder builder)
        {
            builder.SpectralSpreadingRadius(2);
        }

        public BlackmanHarris()
        {
        }

        /// <summary>
        /// Same structure as Blackman with coefficients 0.42323, -0.49755 and 0.07922; the weight
        /// is 0.42323 - 0.49755 + 0.07922 = 0.0049 at p = 0 and 1.0 at p = π, both times the scale
        /// factor.
        /// </summary>
        protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale)
        {
            double a0 = GetScaleFactor(useCgScale);
            double a1 = -0.49755;
            double a2 = 0.07922;

            // For the complex FFTW case the windowing must be applied to the real and imaginary parts...
            int numSamples = isComplex ? length / 2 : length;

            double fractionOfPeriod = TwoPI / numSamples;

            double phase = 0;

            if (isComplex)
            {
                for (int i = 0; i < numSamples; i++)
                {
                    double window = (0.42323 + a1 * Math.Cos(1 * phase) + a2 * Math.Cos(2 * phase)) * a0;

                    sampleData[2 * i] *= window;
                    sampleData[2 * i + 1] *= window;

                    phase += fractionOfPeriod;
                }
            }
            else
            {
                for (int i = 0; i < numSamples; i++)
                {
                    sampleData[i] *= (0.42323 + a1 * Math.Cos(1 * phase) + a2 * Math.Cos(2 * phase)) * a0;
                    phase += fractionOfPeriod;
                }
            }
        }

        public override string Name => "BlackmanHarris";

        public override uint SpectralSpreadingRadius => 2;

        public override double CoherentGainLinear => 0.42323;

        public override double EquivalentNoiseBandwidth => 1.708538;
    }
}
