namespace DortaTor.Csa.VectorGenerator.Interfaces
{
    /// <summary>
    /// This interface is implemented by blocks which work with IVectorBuilder
    /// </summary>
    public interface IVectorBlock
    {
        /// <summary>
        /// Gets the <see cref="IVectorBuilder"/> associated with the context
        /// of the implementing block
        /// </summary>
        IVectorBuilder Vector { get; }
    }
}
