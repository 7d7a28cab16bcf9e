namespace Hardware.IIOSupport.InfoClasses
{
    using DortaTor.Csa;
    using iio;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Detailed information about IIO Context Devices.
    /// </summary>
    public class IIODevice
    {
        private iio.Device device;
        /// <summary>
        /// Each device holds at most one capture buffer. It is replaced by GetCaptureBuffer and
        /// released by StopOperations.
        /// </summary>
        private IOBuffer buffer;

        /// <summary>
        /// Initializes a new instance of the <see cref="IIODevice" /> class.
        /// </summary>
        /// <param name="device">The device.</param>
        internal IIODevice(iio.Device device)
        {
            this.device = device;
            ID = device.id;
            Name = device.name;
            Label = device.label;
            Channels = device.channels.Select(ch => new IIOChannel(ch, this)).ToList();
            Attributes = device.attrs.Select(at => new IIOAttribute(at, this)).ToList();
            // Debug attributes get no options linkage, because SetAvailableOptionsForAttributes
            // searches only Attributes and channel attributes.
            DebugAttributes = device.debug_attrs.Select(at => new IIOAttribute(at, this)).ToList();

            // This must run after Attributes and Channels are built, since it searches them.
            SetAvailableOptionsForAttributes();
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string ID { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>
        /// The channels.
        /// </value>
        public IEnumerable<IIOChannel> Channels { get; internal set; }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public IEnumerable<IIOAttribute> Attributes { get; internal set; }

        /// <summary>
        /// Gets the debug attributes.
        /// </summary>
        /// <value>
        /// The debug attributes.
        /// </value>
        public IEnumerable<IIOAttribute> DebugAttributes { get; internal set; }

        /// <summary>
        /// Gets the capture buffer.
        /// </summary>
        /// <param name="sampleCountPerChannel">The sample count per channel.</param>
        /// <param name="useCircularBuffer">if set to <c>true</c> use circular buffer.</param>
        /// <returns>The IOBuffer</returns>
        internal IOBuffer GetCaptureBuffer(uint sampleCountPerChannel, bool useCircularBuffer)
        {
            // The previous buffer is disposed before a new one is made, so any buffer returned
            // earlier must no longer be used.
            this.buffer?.Dispose();

            this.buffer = new IOBuffer(device, sampleCountPerChannel, useCircularBuffer);
            return this.buffer;
        }

        /// <summary>
        /// Gets the capture buffer.
        /// </summary>
        /// <param name="sampleCountPerChannel">The sample count per channel.</param>
        /// <param name="useCircularBuffer">if set to <c>true</c> use circular buffer.</param>
        /// <param name="dataToFill">The initial data to fill in the newly created buffer.</param>
        /// <returns>The IOBuffer</returns>
        internal IOBuffer GetCaptureBuffer(uint sampleCountPerChannel, bool useCircularBuffer, byte[] dataToFill)
        {
            this.GetCaptureBuffer(sampleCountPerChannel, useCircularBuffer);
            // The new buffer is filled with the initial data before it is returned, for instance
            // ahead of PushBuffer.
            this.buffer.fill(dataToFill);
            return this.buffer;
        }

        /// <summary>
        /// Fills the buffer.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The created buffer</returns>
        /// <exception cref="System.InvalidOperationException">Buffer is not initialized.</exception>
        internal IOBuffer FillBuffer(byte[] data)
        {
            if (this.buffer == null)
            {
                throw new System.InvalidOperationException("Buffer is not initialized.");
            }

            this.buffer.fill(data);

            return this.buffer;
        }

        /// <summary>
        /// Refills the buffer.
        /// </summary>
        /// <returns>The IOBuffer</returns>
        internal IOBuffer RefillBuffer()
        {
            // This requires GetCaptureBuffer to have run since the last StopOperations.
            this.buffer.refill();
            return this.buffer;
        }

        /// <summary>
        /// Pushes the buffer.
        /// </summary>
        /// <returns>The IOBuffer</returns>
        internal IOBuffer PushBuffer()
        {
            // This requires GetCaptureBuffer to have run since the last StopOperations.
            this.buffer.push();
            return this.buffer;
        }

        /// <summary>
        /// Writes to a device-specified Register Value
        /// </summary>
        /// <param name="registerAddress">The register address.</param>
        /// <param name="value">The value.</param>
        internal void WriteRegister(uint registerAddress, uint value)
        {
            device.reg_write(registerAddress, value);
        }

        /// <summary>
        /// Reads a device-specified Register Value
        /// </summary>
        /// <param name="registerAddress">The register address.</param>
        /// <returns>The uint value of the register</returns>
        internal uint ReadRegister(uint registerAddress)
        {
            return device.reg_read(registerAddress);
        }

        /// <summary>
        /// Stops the operations by releasing the capture buffer.
        /// </summary>
        internal void StopOperations()
        {
            this.buffer?.Dispose();
            // Setting null makes FillBuffer report an uninitialised buffer, and a second call does
            // nothing.
            this.buffer = null;
        }

        private void SetAvailableOptionsForAttributes()
        {
            this.Attributes.ForEach(attr =>
            {
                // The options attribute is found by the "_available" suffix. For example,
                // "sampling_frequency" is paired with "sampling_frequency_available". A missing
                // partner gives null.
                string availableAttrName = attr.Name + "_available";
                attr.SetOptionsAttribute(Attributes.FirstOrDefault(a => a.Name.EqualsOrdinal(availableAttrName)));
            });

            this.Channels.ForEach(ch =>
            {
                ch.Attributes.ForEach(attr =>
                {
                    string availableAttrName = attr.Name + "_available";
                    // A channel attribute is paired only with attributes of the same channel,
                    // never with device attributes.
                    attr.SetOptionsAttribute(ch.Attributes.FirstOrDefault(a => a.Name.EqualsOrdinal(availableAttrName)));
                });
            });
        }
    }
}
