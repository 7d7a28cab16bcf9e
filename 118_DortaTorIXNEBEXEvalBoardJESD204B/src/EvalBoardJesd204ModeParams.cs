namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    /// <summary>
    /// One JESD204 mode's link settings; Mode is fixed at construction, the other fields are set by
    /// object initialisers.
    /// </summary>
    public class EvalBoardJesd204ModeParams
    {
        public EvalBoardJesd204ModeParams(int mode)
        {
            this.Mode = mode;
        }

        /// <summary>
        /// Equals the ModeMap key it is stored under in every shown table; GetParams and the GUI
        /// label both depend on that.
        /// </summary>
        public int Mode { get; private set; }

        /// <summary>
        /// M is number of converters per device
        /// </summary>
        public int M { get; set; }

        /// <summary>
        /// L is number of lanes per device
        /// </summary>
        public int L { get; set; }

        /// <summary>
        /// S is number of samples per converter per frame cycle
        /// </summary>
        public int S { get; set; }

        /// <summary>
        /// F is number of octets (bytes) per frame
        /// </summary>
        public int F { get; set; }

        /// <summary>
        /// K is number of frame clock cycles in a multiframe.
        /// The value is an array to cover cases where K is not set by
        /// "M", "L", "S", "F" only
        /// </summary>
        public int[] K { get; set; }

        /// <summary>
        /// HD gives a flag whether High Density mode is required
        /// </summary>
        public bool HD { get; set; }

        /// <summary>
        /// Flag specifies if this mode is available when driving device in dual link mode
        /// </summary>
        public bool IsDualLinkCapable { get; set; }

        /// <summary>
        /// Description string for the JESD method, typically used for GUI display
        /// like "Mode 0"
        /// </summary>
        public override string ToString()
        {
            // For mode 10 this yields "Mode 10".
            return "Mode " + Mode;
        }
    }
}
