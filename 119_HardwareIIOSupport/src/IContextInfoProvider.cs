namespace Hardware.IIOSupport
{
    using Hardware.IIOSupport.InfoClasses;

    /// <summary>
    /// Provides the basic Identifier and Context of an IIO Device
    /// </summary>
    public interface IContextInfoProvider
    {
        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        IIOContext Context { get; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string Identifier { get; set; }

        /// <summary>
        /// Checks if the context is currently active.
        /// Returns true if there is at least one device that has readable attributes.
        /// </summary>
        /// <returns>True if the device is available.</returns>
        bool CheckDeviceIsAvailable();
    }
}
