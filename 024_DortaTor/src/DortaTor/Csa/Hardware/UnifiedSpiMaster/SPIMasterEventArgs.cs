namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

    /// <summary>
    /// SPI Master Event Arguments
    /// </summary>
    public class SpiMasterEventArgs : EventArgs<SpiMasterState>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpiMasterEventArgs"/> class.
        /// </summary>
        /// <param name="state">SPIMaster State</param>
        public SpiMasterEventArgs(SpiMasterState state)
            : base(state)
        {
        }
    }
}
