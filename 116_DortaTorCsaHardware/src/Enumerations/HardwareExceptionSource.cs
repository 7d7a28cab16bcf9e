namespace DortaTor.Csa.Hardware.Enumerations
{
    /// <summary>
    /// Enumeration HardwareExceptionSource
    /// </summary>
    public enum HardwareExceptionSource
    {
        /// <summary>
        /// The driver
        /// </summary>
        Driver,
        /// <summary>
        /// The driver interface
        /// </summary>
        DriverInterface,
        /// <summary>
        /// The API
        /// </summary>
        Api,
        /// <summary>
        /// The integration
        /// </summary>
        Integration,
        // Sources named by the controller plug-ins (clock, USBi, Linduino, HSDAC, SDP).
        ProtocolHandler,
        Controller,
        Linduino,
        RemoteException,
        Core
    }

}
