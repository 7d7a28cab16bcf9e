namespace DortaTor.Csa
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines methods for serializing and deserializing.
    /// </summary>
    public static class SerializationExtensions
    {
        /// <summary>
        /// A constant capacity for the memory stream used by conversions to and from XElement instances.
        /// </summary>
        private const int XElementStreamCapacity = 0x10000;

        /// <summary>
        /// A weak reference to a memory stream used by conversions to and from XElement instances.
        /// </summary>
        private static readonly WeakReference WeakStream = new WeakReference(null);

        /// <summary>
        /// Converts a serializable object into an XElement graph.
        /// </summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <param name="instance">The instance of the type.</param>
        /// <returns>A new XElement instance.</returns>
        public static XElement SerializeToXElement<T>(this T instance)
        {
            // Equals(instance, null) also works for unconstrained T, where a value type is never
            // null.
            if (Equals(instance, null))
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var serializer = new XmlSerializer(typeof(T));

            var settings = new XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                OmitXmlDeclaration = false,
            };

            MemoryStream stream = null;

            try
            {
                // The shared stream is taken out of the cache for the duration of the call, so two
                // concurrent calls never share a buffer.
                stream = GetMemoryStream();

                using (var xmlWriter = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(xmlWriter, instance);
                }

                // The stream is rewound so the reader parses the XML that was just written.
                stream.Position = 0;
                using (var xmlReader = XmlReader.Create(stream))
                {
                    return XElement.Load(xmlReader);
                }
            }
            finally
            {
                // The stream goes back to the cache even if serialization throws; it is not
                // disposed here.
                ReleaseStream(stream);
            }
        }

        /// <summary>
        /// Converts a serializable object into an XmlString.
        /// </summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <param name="instance">The instance of the type.</param>
        /// <returns>A new instance of a string with the serialized instance as an xml string.</returns>
        public static string SerializeToXmlString<T>(this T instance)
        {
            if (Equals(instance, null))
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var serializer = new XmlSerializer(typeof(T));

            var settings = new XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                OmitXmlDeclaration = false,
            };

            // A StringWriter reports UTF-16, so the XML declaration says utf-16 even though UTF8
            // is requested in the settings.
            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
                {
                    serializer.Serialize(xmlWriter, instance);
                }

                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes a serializable object from an xml string.
        /// </summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <param name="value">The xml text to deserialize.</param>
        /// <returns>A new instance with the state described by the xml string.</returns>
        public static T DeserializeFromXmlString<T>(this string value)
        {
            // An empty string is rejected here, before the XmlSerializer is created.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Value cannot be null or empty", nameof(value));
            }

            var serializer = new XmlSerializer(typeof(T));

            using (var xmlReader = XmlReader.Create(new StringReader(value)))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// Deserializes a type from an <see cref="XElement"/>.
        /// </summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <param name="value">The xml text to deserialize.</param>
        /// <returns>A new instance with the state described by the xml string.</returns>
        public static T DeserializeFromXElement<T>(this XElement value)
        {
            // A null element raises ArgumentException, not ArgumentNullException.
            if (value == null)
            {
                throw new ArgumentException("Value cannot be null or empty", nameof(value));
            }

            MemoryStream stream = null;

            try
            {
                stream = GetMemoryStream();

                using (var xmlWriter = XmlWriter.Create(stream))
                {
                    value.WriteTo(xmlWriter);
                }

                stream.Position = 0;
                var serializer = new XmlSerializer(typeof(T));

                using (var xmlReader = XmlReader.Create(stream))
                {
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
            finally
            {
                ReleaseStream(stream);
            }
        }

        /// <summary>
        /// Gets an instance of a memory stream with the position and length set to zero.
        /// </summary>
        /// <returns>A <see cref="MemoryStream"/> instance.</returns>
        private static MemoryStream GetMemoryStream()
        {
            MemoryStream stream;

            lock (WeakStream)
            {
                // The weak reference lets the GC reclaim an idle buffer; if it has, a new 64 KiB
                // stream is created.
                stream = WeakStream.Target as MemoryStream ?? new MemoryStream(XElementStreamCapacity);
                // Clearing the target hands the stream to only one caller at a time.
                WeakStream.Target = null;

                stream.Position = 0;
                // SetLength(0) drops leftover bytes from an earlier, longer document.
                stream.SetLength(0);
            }

            return stream;
        }

        /// <summary>
        /// Releases a memory stream back to the cached instance.
        /// </summary>
        /// <param name="stream">A memory stream instance to return the resources of.</param>
        private static void ReleaseStream(MemoryStream stream)
        {
            if (stream == null)
            {
                return;
            }

            lock (WeakStream)
            {
                // Only one stream is cached; if another call already returned one, that older
                // stream is disposed and replaced.
                if (WeakStream.Target is MemoryStream previous)
                {
                    previous.Dispose();
                }

                WeakStream.Target = stream;
            }
        }
    }
}
