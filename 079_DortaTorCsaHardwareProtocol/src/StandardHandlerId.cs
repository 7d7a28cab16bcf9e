namespace DortaTor.Csa.Hardware.Protocol
{
    public enum StandardHandlerId
    {
        /// <summary>
        /// Custom is 0, the default for an unset field, so an uninitialised id is refused by
        /// LookupHandler and TryLookupHandler.
        /// </summary>
        Custom = 0,
        FirmwareCheck = 1,
        FirmwareLoad = 2,
        FpgaImageLoad = 3,
        FpgaImageCheck = 4,
        GpioDirection = 5,
        GpioRead = 6,
        GpioWrite = 7,
        SpiRead = 8,
        SpiWrite = 9,
        SpiWriteRead = 10,
        I2CWriteRead = 11,

        // Handler ids of the capture boards' sequences: the FPGA load and check under their older names, and
        // controller handlers that the board sequences run by name.
        FpgaLoad = FpgaImageLoad,
        ResetController = 12,
        ControllerRecycle = 13,
        ControllerReset = 14,
        FpgaReset = 15,
        FpgaCheck = 16,
        FpgaMemoryMapReload = 17,
        FpgaMemoryMapCheck = 18,
        ConnectionCheck = 19,
        ControllerPowerCheck = 20,
        DetectHardware = 21,
        HardwareDetection = 22,
    }
}
