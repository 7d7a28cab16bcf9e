namespace Hardware.IIOSupport
{
    /// <summary>
    /// Provides info about the firmware of an SSH enabled device
    /// </summary>
    public interface IFirmwareInfoProvider
    {
        /// <summary>
        /// Gets or sets a value indicating whether is current IP firmware.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is current firmware; otherwise, <c>false</c>.
        /// </value>
        bool IsFirmwareMatch { get; set; }
    }
}
