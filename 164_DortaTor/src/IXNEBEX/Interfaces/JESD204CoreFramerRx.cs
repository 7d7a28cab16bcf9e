namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// JESD204 core physical framer interface.
    /// </summary>
    public abstract class JESD204CoreFramerRx : JESD204CoreFramer
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="framerIndex">The physical location of the framer</param>
        public JESD204CoreFramerRx(int framerIndex)
        {
            // Sets the physical index kept by the base class, which otherwise stays 0 for every
            // receive framer.
            this.framerIndex = framerIndex;
        }

        #endregion   // Constructor
    }
}
