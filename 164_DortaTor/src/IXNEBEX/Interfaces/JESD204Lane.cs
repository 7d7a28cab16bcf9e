namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Base class for physical lane operation with a JESD204 interface
    /// </summary>
    public abstract class JESD204Lane
    {
        /// <summary>
        /// Physical location of the lane specific to the boards interface.
        /// </summary>
        protected internal int lane_index = 0;

        /// <summary>
        /// Keeps track of the assigned logical lane mapping separate from hardware
        /// </summary>
        protected internal int logical_lane_mapping = 0;

        /// <summary>
        /// Constructor for the lane object. The logical lane initially maps
        /// to the physical lane.
        /// </summary>
        /// <param name="index">The physical location of the lane</param>
        public JESD204Lane(int index)
        {
            // The logical lane starts equal to the physical one, so with no remapping lane 3
            // carries logical lane 3.
            lane_index = index;
            logical_lane_mapping = lane_index;
        }

        /// <summary>
        /// Enables or disables inversion of polarity in lane hardware
        /// </summary>
        public abstract bool InvertPolarity { get; set; }

        /// <summary>
        /// The logical lane number of the physical lane. This will be used to
        /// determine data mapping for downloadVector method in the framer class.
        /// </summary>
        public virtual int LogicalLane
        {
            get
            {
                return logical_lane_mapping;
            }
            set
            {
                // Any integer is accepted; two lanes given the same logical number are not
                // rejected.
                logical_lane_mapping = value;
            }
        }
    }
}
