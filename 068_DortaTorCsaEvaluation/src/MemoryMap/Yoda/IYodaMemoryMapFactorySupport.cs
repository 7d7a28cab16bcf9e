namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    /// <summary>
    /// Defines a specialization of an <see cref="IMemoryMapFactory"/>.
    /// </summary>
    public interface IYodaMemoryMapFactorySupport
    {
        /// <summary>
        /// Builds and returns a memory map from YODA-format data.
        /// </summary>
        IMemoryMap ProcessYodaMemoryMap();
    }
}
