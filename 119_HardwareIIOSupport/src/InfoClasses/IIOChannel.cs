namespace Hardware.IIOSupport.InfoClasses
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Detailed information about the Channel
    /// </summary>
    public class IIOChannel
    {
        private iio.Channel channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="IIOChannel" /> class.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="device">The device.</param>
        internal IIOChannel(iio.Channel channel, IIODevice device)
        {
            this.channel = channel;
            Name = channel.name;
            ID = channel.id;
            // Convert.ToInt32 throws OverflowException if the libiio index is outside int range.
            Index = Convert.ToInt32(channel.index);
            IsOutput = channel.output;
            Device = device;
            // When scan_element is true, samples come through the device buffer. Otherwise the
            // channel is read through its attributes.
            IsBuffered = channel.scan_element;
            DataFormat = new DataFormat(channel.format);

            // The attributes are built once and stored as a list, each tied to both the device and
            // this channel. Their options are linked later by the owning IIODevice constructor.
            Attributes = channel.attrs.Select(a => new IIOAttribute(a, device, this)).ToList();
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public IIODevice Device { get; }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public IEnumerable<IIOAttribute> Attributes { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string ID { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is output.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is output; otherwise, <c>false</c>.
        /// </value>
        public bool IsOutput { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is buffered.
        /// Use this for determining what to do with the IIOChannel.
        /// A buffered channel will be read using the Device Buffer
        /// An unbuffered channel will be read using Attributes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is buffered; otherwise, <c>false</c>.
        /// </value>
        public bool IsBuffered { get; }

        /// <summary>
        /// Gets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public DataFormat DataFormat { get; }

        /// <summary>
        /// Determines whether this instance is enabled.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEnabled()
        {
            // The enabled state is queried from libiio on every call, not cached.
            return channel.is_enabled();
        }

        /// <summary>
        /// Enables this instance.
        /// </summary>
        public void Enable()
        {
            channel.enable();
        }

        /// <summary>
        /// Disables this instance.
        /// </summary>
        public void Disable()
        {
            channel.disable();
        }

        /// <summary>
        /// Reads the channel using the device bufffer
        /// Channel does not need to be enabled.
        /// </summary>
        /// <param name="buffer">Buffer to read from</param>
        /// <param name="rawRead">if true - only reads votlages, false reads actual values</param>
        /// <returns>an array of bytes to be converted to whatever the value type of the channel is</returns>
        public byte[] Read(iio.IOBuffer buffer, bool rawRead)
        {
            // rawRead selects raw samples or libiio-converted values. The byte layout follows
            // DataFormat.
            return channel.read(buffer, rawRead);
        }
    }
}
