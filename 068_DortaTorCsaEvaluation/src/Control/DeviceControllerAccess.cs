namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Specifies the access to the device.
    /// </summary>
    public enum DeviceControllerAccess
    {
        /// <summary>
        /// No access to the device.
        /// </summary>
        None = 0,

        /// <summary>
        /// Read and write access to the device.
        /// </summary>
        ReadWrite = 1,

        /// <summary>
        /// Read-only access to the device.
        /// </summary>
        ReadOnly = 2,

        /// <summary>
        /// The device access is write-only access.
        /// </summary>
        WriteOnly = 3,

        /// <summary>
        /// All device access is virtual using a simulator interface or worksheet.
        /// </summary>
        Virtual = 4,
    }
}
