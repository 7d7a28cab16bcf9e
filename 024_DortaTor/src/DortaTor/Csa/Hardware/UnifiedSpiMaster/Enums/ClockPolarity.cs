namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
    /// <summary>
    /// Determines the idle state of the serial clock SCK.
    /// </summary>
    /// <remarks>
    /// This enum is a direct carryover from the AD5700 Firmware
    /// </remarks>
    public enum ClockPolarity
    {
        /// <summary>
        /// SCK input signal is low when idle.
        /// </summary>
        Low = 0,

        /// <summary>
        /// SCK input signal is high when idle.
        /// </summary>
        High = 1
    }
}
