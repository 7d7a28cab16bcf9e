namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines an element with write strobe access behaviour.
    /// </summary>
    public interface IWriteStrobeBehaviour
    {
        /// <summary>
        /// Gets or sets a value indicating whether write strobe access is used.
        /// </summary>
        bool WriteStrobeAccess { get; set; }
    }
}
