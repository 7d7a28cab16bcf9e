namespace Hardware.IIOSupport.Linux
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Struct to hold the information about what needs to happen to reset the drivers
    /// for a particular linux driver.
    /// </summary>
    public struct DriverResources
    {
        /// <summary>
        /// Gets or sets the overlay file paths.
        /// </summary>
        /// <value>
        /// The overlay file paths.
        /// </value>
        public IEnumerable<string> OverlayFilePaths { get; set; }

        /// <summary>
        /// Gets or sets the kernel file path.
        /// </summary>
        /// <value>
        /// The kernel file path.
        /// </value>
        public string KernelFilePath { get; set; }

        /// <summary>
        /// Gets or sets the driver to unbind command.
        /// </summary>
        /// <value>
        /// The driver to unbind command.
        /// </value>
        public string DriverToUnbindCmd { get; set; }

        /// <summary>
        /// Gets or sets the dt driver node.
        /// </summary>
        /// <value>
        /// The dt driver node.
        /// </value>
        public IEnumerable<string> DtDriverNodes { get; set; }

        /// <summary>
        /// Gets or sets the dt driver path.
        /// </summary>
        /// <value>
        /// The dt driver path.
        /// </value>
        public IEnumerable<string> DtDriverPaths { get; set; }

        /// <summary>
        /// Gets or sets the bitstream file path to load.
        /// </summary>
        /// <value>
        /// The bitstream file to load.
        /// </value>
        public Func<IEnumerable<DeviceTreeProperty>, string> BitstreamFilePathLocator { get; set; }

        /// <summary>
        /// Gets or sets the device tree properties.
        /// </summary>
        /// <value>
        /// The device tree properties.
        /// </value>
        public List<DeviceTreeProperty> DeviceTreeProperties { get; set; }
    }
}
