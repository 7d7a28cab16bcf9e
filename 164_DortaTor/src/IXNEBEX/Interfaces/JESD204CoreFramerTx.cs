namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// JESD204 core physical framer interface.
    /// </summary>
    public abstract class JESD204CoreFramerTx : JESD204CoreFramer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="framerIndex">The physical location of the framer</param>
        public JESD204CoreFramerTx(int framerIndex)
        {
            // Sets the physical index kept by the base class; the base constructor leaves it at 0.
            this.framerIndex = framerIndex;
        }
    }
}
