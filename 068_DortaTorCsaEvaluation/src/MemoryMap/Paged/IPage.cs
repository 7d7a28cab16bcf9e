namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Defines a page.
    /// </summary>
    public interface IPage
    {
        /// <summary>
        /// Gets the position of this page within its page group.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the page name.
        /// </summary>
        string Name { get; }
    }
}
