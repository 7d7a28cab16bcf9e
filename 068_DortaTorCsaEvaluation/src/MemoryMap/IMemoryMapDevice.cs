namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines an evaluation module with memory map.
    /// </summary>
    public interface IMemoryMapDevice
    {
        /// <summary>
        /// Gets the collection of register maps.
        /// </summary>
        IMemoryMap MemoryMap { get; }
        /// <summary>
        /// Gets the access mode applied across the whole device.
        /// </summary>
        BitAccessMode GlobalBitAccessMode { get; }
    }
}
