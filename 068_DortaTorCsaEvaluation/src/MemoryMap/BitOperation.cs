namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Bit Operation definitully performed on Target when
    /// provided with some data.
    /// </summary>
    public enum BitOperation
    {
        /// <summary>
        /// No operation has been performed. This is the default value 0.
        /// </summary>
        None = 0,

        /// <summary>
        /// Read from Target happening...therefore Source drives data to Target (Register).
        /// </summary>
        Read,

        /// <summary>
        /// Write to Target happening...therefore Target interprets pending data and issues
        /// appropriate Source events.
        /// </summary>
        Write,

        /// <summary>
        /// Operation unknown - Target should just determine if it has any reason to NOT take on
        /// the new data...if so it ignores the data.
        /// </summary>
        Update,

        // Read | Cache keeps a read value as the software data too, which is what Update does.
        Cache = Write,
    }
}
