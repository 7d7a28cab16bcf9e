namespace DortaTor.Csa.CastleSupport.Plugins.Extensions
{
    /// <summary>
    /// Exception type for errors handling <c>xi:includes</c> in an XML document.
    /// </summary>
    public class XmlIncludeException : System.ApplicationException
    {
        /// <summary>
        /// Constructs a new <see cref="XmlIncludeException" />.
        /// </summary>
        public XmlIncludeException() { }

        /// <summary>
        /// Constructs a new <see cref="XmlIncludeException" /> with <paramref name="message"/>.
        /// </summary>
        public XmlIncludeException(string message) : base(message) { }

        /// <summary>
        /// Constructs a new <see cref="XmlIncludeException" /> with <paramref name="message"/> and <paramref name="inner"/>.
        /// </summary>
        public XmlIncludeException(string message, System.Exception inner) : base(message, inner) { }
    }
}
