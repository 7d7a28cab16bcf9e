using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa
{
    /// <summary>
    /// Provides extensions to perform XML serialization of Data Contract objects.
    /// </summary>
    public static class SerializationExtensions
    {
        /// <summary>
        /// Defines the initial capacity of a <see cref="MemoryStream"/>
        /// used in <see cref="XElement"/> serialization.
        /// </summary>
        private const int XElementStreamCapacity = 64 * 1024;

        /// <summary>
        /// Provides a reference for a <see cref="MemoryStream"/> used in
        /// <see cref="XElement"/> serialization.
        /// </summary>
        private static readonly WeakReference WeakStream = new WeakReference(null);

        /// <summary>
        /// Serializes the current object to an <see cref="XElement"/> collection.
        /// </summary>
        /// <typeparam name="T">An arbitrary object type.</typeparam>
        /// <param name="instance">
        /// Specifies the object to serialize into the <see cref="XElement"/> instance.
        /// </param>
        /// <returns>A serialized <see cref="XElement" /> collection.</returns>
        public static XElement SerializeToXElement<T>(this T instance)
        {
            // Equals(instance, null) rather than == works for unconstrained T; for value types it
            // is always false, so only null references are rejected.
            if (Equals(instance, null))
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var serializer = new XmlSerializer(typeof(T));
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                OmitXmlDeclaration = false
            };
            MemoryStream stream = null;
            try
            {
                stream = GetMemoryStream();
                // The writer must be disposed before reading so its buffered output is flushed
                // into the stream.
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, instance);
                }

                // Rewind so the reader starts at the serialized document instead of the end of the
                // written data.
                stream.Position = 0;
                using (var reader = XmlReader.Create(stream))
                {
                    // XElement.Load copies the content into a tree, so the stream can be released
                    // to the pool once this returns.
                    return XElement.Load(reader);
                }
            }
            finally
            {
                ReleaseStream(stream);
            }
        }

        /// <summary>
        /// Serializes the current object to an XML <see langword="string" />.
        /// </summary>
        /// <typeparam name="T">An arbitrary object type.</typeparam>
        /// <param name="instance">
        /// Specifies the object to serialize into the XML string.
        /// </param>
        /// <returns>A serialized XML fragment.</returns>
        public static string SerializeToXmlString<T>(this T instance)
        {
            if (Equals(instance, null))
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var serializer = new XmlSerializer(typeof(T));
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                OmitXmlDeclaration = false
            };
            // StringWriter reports UTF-16, so the XML declaration in the result names utf-16
            // regardless of the Encoding setting.
            using (var textWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(writer, instance);
                }

                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes an XML <see langword="string" /> to an instance of type T.
        /// </summary>
        /// <typeparam name="T">The type to deserialize to.</typeparam>
        /// <param name="value">
        /// Specifies the string fragment representing a serialized object of Type T.
        /// </param>
        /// <returns>An object of Type T.</returns>
        public static T DeserializeFromXmlString<T>(this string value)
        {
            // An empty string cannot be parsed as XML, so it is rejected up front with the same
            // exception as null.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(
                    "Value cannot be null or empty", nameof(value));
            }

            var serializer = new XmlSerializer(typeof(T));
            using (var reader = XmlReader.Create(new StringReader(value)))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Deserializes an <see cref="XElement"/> to an instance of type T.
        /// </summary>
        /// <typeparam name="T">The type to deserialize to.</typeparam>
        /// <param name="value">
        /// Specifies the <see cref="XElement"/> representing a serialized object of Type T.
        /// </param>
        /// <returns>An object of Type T.</returns>
        public static T DeserializeFromXElement<T>(this XElement value)
        {
            // A null element is reported as ArgumentException, matching the string overload, not
            // ArgumentNullException.
            if (value == null)
            {
                throw new ArgumentException(
                    "Value cannot be null or empty", nameof(value));
            }

            XmlSerializer serializer;
            MemoryStream stream = null;
            try
            {
                stream = GetMemoryStream();
                // Default writer settings are used here; the output is only read back immediately,
                // so indentation and declaration do not matter.
                using (var writer = XmlWriter.Create(stream))
                {
                    value.WriteTo(writer);
                }

                // Rewind the stream to allow the writer to be consumed by the reader.
                stream.Position = 0;
                serializer = new XmlSerializer(typeof(T));
                using (var reader = XmlReader.Create(stream))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            finally
            {
                ReleaseStream(stream);
            }
        }

        /// <summary>
        /// Hands out the pooled buffer if the weak reference still holds it, else a new 64 KB
        /// stream. Clearing Target inside the lock means two callers never share one stream; a
        /// concurrent caller simply gets a fresh one.
        /// </summary>
        private static MemoryStream GetMemoryStream()
        {
            MemoryStream result;
            lock (WeakStream)
            {
                result = WeakStream.Target as MemoryStream ??
                         new MemoryStream(XElementStreamCapacity);

                WeakStream.Target = null;
                // A reused stream keeps its old contents and position, so both are reset before
                // the next writer appends to it.
                result.Position = 0;
                result.SetLength(0);
            }

            return result;
        }

        /// <summary>
        /// Returns a stream to the one-slot pool. If another stream is already parked there, it is
        /// disposed and replaced, so at most one buffer is ever retained, and only weakly, letting
        /// the garbage collector reclaim it under memory pressure.
        /// </summary>
        private static void ReleaseStream(MemoryStream stream)
        {
            // Null when GetMemoryStream threw before assignment; nothing to return then.
            if (stream == null)
            {
                return;
            }

            lock (WeakStream)
            {
                var cleanup = WeakStream.Target as MemoryStream;
                if (cleanup != null)
                {
                    cleanup.Dispose();
                }

                WeakStream.Target = stream;
            }
        }
    }
}
