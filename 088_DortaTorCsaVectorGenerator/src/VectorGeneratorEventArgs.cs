using System;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// VectorGenerator event like VectorBuilderConnected, VectorAnalyzerVectorChanged.
    /// </summary>
    public class VectorGeneratorEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VectorGeneratorEventArgs(IVectorBuilder vector)
        {
            // The vector is not checked and may be null.
            this.VectorBuilder = vector;
        }

        /// <summary>
        /// Returns the vector builder associated with the event.
        /// </summary>
        public IVectorBuilder VectorBuilder { get; }
    }
}
