namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
    /// <summary>
    /// Determines what output is placed on MOSI when not transferring data. The outputs are all dependent on the
    /// cpol and cpha settings to ensure compatibility with register parts.
    /// </summary>
    /// <remarks>
    /// This enum is a direct carryover from the AD5700 Firmware
    /// </remarks>
    public enum MosiControl
    {
        /// <summary>
        /// The MOSI output is forced low when idle.
        /// </summary>
        ForceZero = 0,

        /// <summary>
        /// The last bit written by the master is placed on the MOSI output after the transfer has completed,
        /// and it will continue to repeat this bit until another transfer is started.
        /// </summary>
        LastRdWrData = 1,

        /// <summary>
        /// The MOSI output is tri-stated when idle allowing for shared bus operations.
        /// </summary>
        Tristate = 2,

        /// <summary>
        /// The MOSI output is forced high when idle.
        /// </summary>
        /// <remarks>
        /// This value is not supported by the HSDAC FPGA MOSI circuit.
        /// </remarks>
        ForceOne = 3,
    }
}
