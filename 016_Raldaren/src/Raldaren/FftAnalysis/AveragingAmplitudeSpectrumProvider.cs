using System.Collections.Generic;

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Data holds time-domain samples until IsTransformedYet is set. After that it holds that
    /// capture's amplitude spectrum instead.
    /// </summary>
    class Dataset
    {
        public double[] Data { get; set; }
        public bool IsTransformedYet { get; set; }
    }

    /// <summary>
    /// This amplitude spectrum provider calculates FFTs of all enqueued data with the FFT code specified in
    /// the FourierAnalysisBuilder, and then averages all the resulting spectrums
    /// </summary>
    public class AveragingAmplitudeSpectrumProvider : IAmplitudeSpectrumProvider
    {
        /// <summary>
        /// Constructor. Starts with an empty data queue.
        /// </summary>
        public AveragingAmplitudeSpectrumProvider()
        {
            dataQueue = new Queue<Dataset>();
        }

        /// <summary>
        /// Called before GetAmplitudeSpectrum to determine what raw data will be averaged
        /// </summary>
        /// <param name="timeDomainData">A reference to the data which will be averaged in the amplitude spectrum.</param>
        public void EnqueueTimeDomainData(double[] timeDomainData)
        {
            // for the data queue functionality, use a queue of time domain data
            dataQueue.Enqueue(new Dataset { Data = timeDomainData, IsTransformedYet = false});

            // reset the AmplitudeSpectrum so it will be recaclculated
            amplitudeSpectrum = null;
        }

        /// <summary>
        /// Called before GetAmplitudeSpectrum to determine what raw data will be averaged
        /// </summary>
        /// <param name="timeDomainData">A reference to the data which will be averaged in the amplitude spectrum.</param>
        /// <param name="maxQueueLength">If the data queue exceeds this length, older data will be summarily discarded</param>
        public void EnqueueTimeDomainData(double[] timeDomainData, int maxQueueLength)
        {
            // The oldest captures are dropped after the new one is added. A maxQueueLength of 0
            // empties the queue, which makes the next spectrum null.
            EnqueueTimeDomainData(timeDomainData);
            while (dataQueue.Count > maxQueueLength)
                dataQueue.Dequeue();
        }

        Queue<Dataset> dataQueue { get; }

        double[] amplitudeSpectrum { get; set; }

        /// <summary>
        /// If GetAmplitudeSpectrum has already been called, this returns the memoized value. 
        /// Otherwise, it calculates an array of amplitudes, taking the average of all time-domain input data by performing
        /// an FFT on each one and returning the sample-by_sample average
        /// </summary>
        ///<param name="fftAnalysis">Necessary because the setting of the FFT (already specified in the FourierAnalysisBuilder) are necessary for calculating the amplitude spectrum.</param>
        /// <returns>The averaged raw amplitudes of all queued datasets.</returns>
        public double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            if (amplitudeSpectrum == null)
            {
                double[] averagedAStemp = null;
                // Each capture is transformed only once. Adding one more capture costs a single
                // new FFT, while earlier spectra are reused for the average.
                foreach (var dataset in dataQueue)
                {
                    if (!dataset.IsTransformedYet)
                    {
                        dataset.Data = new FFTWAmplitudeSpectrumProvider(dataset.Data, false).GetAmplitudeSpectrum(fftAnalysis);
                        dataset.IsTransformedYet = true;
                    }
                }
                // An empty queue leaves the result null rather than a zero-length array.
                if (0 < dataQueue.Count)
                {

                    // The length is taken from the oldest capture. Every queued spectrum must be
                    // at least this long, or indexing throws IndexOutOfRangeException.
                    int spectrumLength = dataQueue.Peek().Data.Length;
                    averagedAStemp = new double[spectrumLength];

                    // Calculate the averaged amplitude spectrum
                    foreach (var dataset in dataQueue)
                    {
                        for (var i = 0; i < spectrumLength; ++i)
                        {
                            averagedAStemp[i] += dataset.Data[i];
                        }
                    }
                    for (var i = 0; i < spectrumLength; ++i)
                    {
                        // A plain arithmetic mean of amplitudes per bin; for example, bins of 2
                        // and 4 average to 3.
                        averagedAStemp[i] /= dataQueue.Count;
                    }
                }
                // Cached until the next enqueue clears it to null.
                amplitudeSpectrum = averagedAStemp;
            }

            return amplitudeSpectrum;

        }
    }
}
