using System;

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// One window shape, along with the gain and bandwidth figures needed to correct amplitudes and
    /// noise.
    /// </summary>
    public interface IWindowingRoutine
    {
        /// <summary>
        /// Gets the pulication-friendly name for the window, or user-supplied name.
        /// </summary>
        String Name { get; }
        /// <summary>
        /// The spectral spreading about the center (DC or Nyquist) that will
        /// be convolved with the amplitude response of the window.
        /// A value of zero means the spread continues to infinity.
        /// Often called "main lobe width.
        /// </summary>
        UInt32 SpectralSpreadingRadius { get; }
        /// <summary>
        /// A scalar value that amplitudes should be multiplied by to offset the CG (Coherent Gain)
        /// of this window.  This value is the CG*2 as per the app. note.
        /// The units are linear, i.e. value = 10^(dB/20).
        /// </summary>
        Double CoherentGainLinear { get; }
        /// <summary>
        /// The Effective Noise BW (EBW) to scale by to get total noise including correction of IPWR.
        /// http://zone.ni.com/diy/files/d_an014.pdf
        /// </summary>
        Double EquivalentNoiseBandwidth { get; }
        /// <summary>
        /// The window cache memory pool that stops memory fragmentation and more importantly
        /// not create 128MB+ arrays over and over.
        /// </summary>
        IWindowCache WindowCache { get; set; }
        /// <summary>
        /// Applies the windowing effect that has been assigned to the passed in sample data.
        /// </summary>
        /// <param name="sampleData">data to be windowed</param>
        /// <param name="isComplex">whether the sample data is complex</param>
        void ApplyWindow(Double[] sampleData, Boolean isComplex);
        /// <summary>
        /// Applies the window just as ApplyWindow(Double[] sampleData, Boolean isComplex) 
        /// except it specifies whether to apply Cg scaling or not.
        /// </summary>
        /// <param name="sampleData">data to be windowed</param>
        /// <param name="isComplex">whether the sample data is complex</param>
        /// <param name="useCgScale">Whether to use CG scaling</param>
        void ApplyWindow(Double[] sampleData, Boolean isComplex, Boolean useCgScale);
    }
}
