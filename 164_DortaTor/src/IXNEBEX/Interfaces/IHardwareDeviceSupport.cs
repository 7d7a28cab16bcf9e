namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides a method to perform various device actions that are related
    /// to the specific device the perform these actions
    /// </summary>
    public interface IHardwareDeviceSupport
    {
        /// <summary>
        /// Description:  This method forces the LED on the device to flash a certain number of times.
        /// </summary>
        /// <param name="numTimes">Number of times to flash the LED</param>
        void FlashLed(int numTimes);

        /// <summary>
        /// Indication if an FPGA image has been loaded
        /// </summary>
        bool IsFpgaImageLoaded { get; }

        /// <summary>
        /// Turns on the FMC supplies
        /// </summary>
        void TurnOnFmcSupplies();

    }
}
