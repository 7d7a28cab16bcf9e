namespace Hardware.IIOSupport.InfoClasses
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Detailed information about a libiio attribute.
    /// </summary>
    public class IIOAttribute
    {
        private iio.Attr attr;

        /// <summary>
        /// Read&lt;T&gt; and Write&lt;T&gt; cover only string, bool, long and double. T selects the
        /// matching libiio read call.
        /// </summary>
        private static readonly Dictionary<Type, Func<iio.Attr, object>> ReadAttributeFunctions = new Dictionary<Type, Func<iio.Attr, object>>()
        {
            { typeof(string), (attr) => attr.read() },
            { typeof(bool), (attr) => attr.read_bool() },
            { typeof(long), (attr) => attr.read_long() },
            { typeof(double), (attr) => attr.read_double() }
        };

        /// <summary>
        /// This table mirrors the read table. The value is boxed to object and cast back to T for
        /// the typed libiio write.
        /// </summary>
        private static readonly Dictionary<Type, Action<iio.Attr, object>> WriteAttributeFunctions = new Dictionary<Type, Action<iio.Attr, object>>()
        {
            { typeof(string), (attr, value) => attr.write((string)value) },
            { typeof(bool), (attr, value) => attr.write((bool)value) },
            { typeof(long), (attr, value) => attr.write((long)value) },
            { typeof(double), (attr, value) => attr.write((double)value) },
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="IIOAttribute" /> class.
        /// </summary>
        /// <param name="attr">The attribute returned by the C# libiio binding.</param>
        /// <param name="device">The device.</param>
        internal IIOAttribute(iio.Attr attr, IIODevice device)
        {
            this.attr = attr;
            Device = device;
            Name = attr.name;
            // Name and FileName are cached here, but the attribute value is read from the device
            // on every call.
            FileName = attr.filename;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IIOAttribute" /> class.
        /// </summary>
        /// <param name="attr">The attribute returned by the C# libiio binding.</param>
        /// <param name="device">The device.</param>
        /// <param name="channel">The channel.</param>
        internal IIOAttribute(iio.Attr attr, IIODevice device, IIOChannel channel) : this(attr, device)
        {
            // Channel is set only by this overload. Device and debug attributes keep null, and
            // IsChannelAttribute relies on that.
            Channel = channel;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public IIODevice Device { get; }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public IIOChannel Channel { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is a channel attribute.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is channel attribute; otherwise, <c>false</c>.
        /// </value>
        public bool IsChannelAttribute => Channel != null;

        /// <summary>
        /// Gets the options attribute.
        /// </summary>
        /// <value>
        /// The options attribute.
        /// </value>
        public IIOAttribute OptionsAttribute { get; private set; } = null;

        /// <summary>
        /// Gets a value indicating whether this instance has options.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has options; otherwise, <c>false</c>.
        /// </value>
        public bool HasOptions => OptionsAttribute != null;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the name of the file within /sys/bus/iio/devices/[device] the file is.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; }

        /// <summary>
        /// Reads the attribute as a string.
        /// </summary>
        /// <returns>the string value read from the device</returns>
        internal string Read()
        {
            return this.Read<string>();
        }

        /// <summary>
        /// Writes the attribute as a string.
        /// </summary>
        /// <param name="val">The value.</param>
        internal void Write(string val)
        {
            this.Write<string>(val);
        }

        /// <summary>
        /// Reads the attribute using libiio.
        /// </summary>
        /// <typeparam name="T">The Type to read</typeparam>
        /// <returns>The value read from the attribute</returns>
        internal T Read<T>() where T : IComparable<T>, IEquatable<T>
        {
            ReadAttributeFunctions.TryGetValue(typeof(T), out Func<iio.Attr, object> readFunc);

            // Every call goes to the device through libiio, and nothing is cached.
            return (T)readFunc.Invoke(attr);
        }

        /// <summary>
        /// Writes an attribute using libiio
        /// </summary>
        /// <typeparam name="T">The Type to write</typeparam>
        /// <param name="value">The value to write.</param>
        internal void Write<T>(T value) where T : IComparable<T>, IEquatable<T>
        {
            WriteAttributeFunctions.TryGetValue(typeof(T), out Action<iio.Attr, object> writeFunc);

            writeFunc.Invoke(attr, value);
        }

        /// <summary>
        /// Sets the options attribute.
        /// </summary>
        /// <param name="optionsAttr">The options attribute.</param>
        internal void SetOptionsAttribute(IIOAttribute optionsAttr)
        {
            // The owning IIODevice calls this after all sibling attributes exist. Null means the
            // attribute has no options.
            OptionsAttribute = optionsAttr;
        }
    }
}
