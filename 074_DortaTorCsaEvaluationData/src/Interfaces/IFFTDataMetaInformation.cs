using DortaTor.Csa.Interfaces;
using System;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{

    /// <summary>
    /// Interface for Fourier transformed data sets that possess unique properties such as
    /// spectrum boundaries 
    /// </summary>
    public interface IFFTDataMetaInformation : IDataMetaInformation, ICloneable, IXElementSerializable
    {
        /// <summary>
        /// The non-inclusive right bound for the spectral components of 
        /// this signal captre
        /// </summary>
        double SpectrumRightBoundFraction { get; }

        /// <summary>
        /// The non-inclusive left bound for the spectral components of 
        /// this signal capture
        /// </summary>
        double SpectrumLeftBoundFraction { get; }
    }
}
