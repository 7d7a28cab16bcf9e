using System;

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// A single tone or distortion product located in the spectrum.
    /// </summary>
    public interface ISpur
    {
        /// <summary>
        /// The location of the spur in the frequency domain.
        /// </summary>
        double Frequency { get; }
        /// <summary>
        /// The maxfull scale point of the spur.  
        /// A spur will usually spread on either side of the maxfull scale point.
        /// </summary>
        int CenterBin { get; }
        /// <summary>
        /// The bin to the left of the CenterBin that contains parts of the spur's signature.
        /// </summary>
        int LeftBin { get; }
        /// <summary>
        /// The bin to the right of the CenterBin that contains parts of the spur's signature.
        /// </summary>
        int RightBin { get; }
        /// <summary>
        /// Text specifying where this spur came from.
        /// </summary>
        string Label { get; }
        /// <summary>
        /// The type of spur this is.  Can be an image or harmonic of the fundamental.
        /// </summary>
        SpurTypes Type { get; }
    }
}
