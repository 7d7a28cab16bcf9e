namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Base class for physical lane operation with a JESD204 interface
    /// </summary>
    public abstract class JESD204CoreLane
    {
        #region Internal APIs

        /// <summary>
        /// Physical location of the lane specific to the boards interface.
        /// </summary>
        protected internal int laneIndex = 0;

        /// <summary>
        /// Constructor for the lane object.
        /// </summary>
        /// <param name="index">The physical location of the lane</param>
        public JESD204CoreLane(int index)
        {
            // Unlike the older lane class, no logical lane is set here; each subclass owns that
            // mapping.
            laneIndex = index;
        }

        #endregion   // Internal APIs

        #region Abstract methods

        /// <summary>
        /// Enables or disables inversion of polarity in lane hardware
        /// </summary>
        public abstract bool InvertPolarity { get; set; }

        /// <summary>
        /// The logical lane number of the physical lane. This will be used to
        /// determine data mapping for downloadVector method in the framer class.
        /// </summary>
        public abstract int LogicalLane { get; set; }

        #endregion  // Abstract methods
    }
}
