namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Describes the interface necessary to control clocks on a LVDS or LVCMOS board.
    /// </summary>
    public abstract class LvdsCoreClocks
    {
        #region Constructor
        /// <summary>
        /// Constructor for the interface object. Accessible by derived classes only.
        /// </summary>
        protected LvdsCoreClocks()
        {
        }
        #endregion

        /// <summary>
        /// Gets the measured data clock frequency.
        /// </summary>
        public abstract double DataClockFrequency { get; }

        /// <summary>
        /// Gets a value indicating whether a data clock is detected.
        /// </summary>
        public abstract bool DataClockDetected { get; }
    }
}
