namespace Hardware.IIOSupport.InfoClasses
{
    using DortaTor.Csa;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Object returned from the IIO Context
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class IIOContext : IDisposable
    {
        private iio.Context context;

        /// <summary>
        /// Initializes a new instance of the <see cref="IIOContext" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="uri">The URI.</param>
        internal IIOContext(ref iio.Context context, string uri)
        {
            // The native context is kept for Dispose, SetTimeout and CheckIsActive. Metadata is
            // copied only once.
            this.context = context;
            Uri = uri;
            Xml = context.xml;
            Name = context.name;
            Description = context.description;
            Attributes = context.attrs;

            // Every device is wrapped eagerly, along with its channels and attributes, so
            // construction walks the whole device tree.
            Devices = context.devices.Select(d => new IIODevice(d)).ToList();
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is disposing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposing; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposing { get; private set; } = false;

        /// <summary>
        /// Gets the uri.
        /// </summary>
        /// <value>
        /// The uri.
        /// </value>
        public string Uri { get; }

        /// <summary>
        /// Gets the XML.
        /// </summary>
        /// <value>
        /// The XML.
        /// </value>
        public string Xml { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public Dictionary<string, string> Attributes { get; }

        /// <summary>
        /// Gets the devices.
        /// </summary>
        /// <value>
        /// The devices.
        /// </value>
        public IEnumerable<IIODevice> Devices { get; }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // The flag is set first so that observers can see teardown is in progress.
            IsDisposing = true;

            // Device buffers are released before the native context is disposed, because they
            // belong to its devices.
            StopAllOperations();

            // The context leaves the shared collection before native disposal, so it cannot be
            // looked up once disposed.
            IIOContextCollection.RemoveContextFromCollection(this);
            context.Dispose();
        }

        /// <summary>
        /// Checks if active.
        /// </summary>
        /// <returns>true if an attribute read works on any device</returns>
        public bool CheckIsActive()
        {
            try
            {
                // Only the first attribute of the first device that has any is read. If no device
                // has attributes, true is returned without a read. Any exception gives false.
                var device = context.devices.FirstOrDefault(d => d.attrs.Any());
                device?.attrs.FirstOrDefault().read();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the timeout.
        /// </summary>
        /// <param name="timeoutMs">The timeout ms.</param>
        public void SetTimeout(uint timeoutMs)
        {
            // The timeout applies to later libiio operations on this context.
            context.timeout = timeoutMs;
        }

        /// <summary>
        /// Safely stops all operations.
        /// </summary>
        internal void StopAllOperations()
        {
            Devices.ForEach(d => d.StopOperations());
        }
    }
}
