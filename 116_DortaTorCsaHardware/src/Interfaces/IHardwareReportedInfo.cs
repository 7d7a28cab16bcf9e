namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Provides some hardware reported information - some hardware reports a different name & prefers to use it's own information
    /// </summary>
    public interface IHardwareReportedInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the hardware identifier.
        /// </summary>
        /// <value>The hardware identifier.</value>
        string HardwareId { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to [prefer reported information].
        /// </summary>
        /// <value><c>true</c> if [prefer reported information]; otherwise, <c>false</c>.</value>
        bool PreferReportedInfo { get; set; }
    }
}
