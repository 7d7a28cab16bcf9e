namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines common working of all MemoryMap object model elements.
    /// </summary>
    public interface IMemoryMapElement
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the unique identifier within the context of the memory map.
        /// </summary>
        string UniqueId { get; }
    }
}
