namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// BitElement data state
    /// </summary>
    public enum BitElementState
    {
        /// <summary>
        /// Element was read from the device
        /// </summary>
        InSync = 0,

        /// <summary>
        /// Default value of the register was never written after loading the memorymap,
        /// and never read from device
        /// </summary>
        Default = 1,

        /// <summary>
        /// Set by the user upon writing, the element has been written to device 
        /// but is out of sync with the cached device value.
        /// </summary>
        Dirty = 2,

        // Names the paged slices use for the same states.
        Valid = InSync,

        NotValid = Default,
    }
}
