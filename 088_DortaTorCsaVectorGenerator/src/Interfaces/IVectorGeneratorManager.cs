using System;

namespace DortaTor.Csa.VectorGenerator.Interfaces
{
    /// <summary>
    /// Handle the IVectorGeneratorSystem.
    /// </summary>
    public interface IVectorGeneratorManager
    {
        /// <summary>
        /// Occurs when the value of the VectorGenerator property changes.
        /// </summary>
        event EventHandler VectorGeneratorChanged;
        /// <summary>
        /// Gets or sets the vector generator system.
        /// </summary>
        IVectorGeneratorSystem VectorGenerator { get; set; }
        /// <summary>
        ///  Gets if there's a valid vector generator system.
        /// </summary>
        bool HasVectorGenerator { get; }
    }
}
