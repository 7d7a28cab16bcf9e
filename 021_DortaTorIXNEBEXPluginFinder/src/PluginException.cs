using System;
using System.Runtime.Serialization;

namespace DortaTor.IXNEBEX.PluginFinder
{
    /// <summary>
    /// Serializable so the exception can cross application domain or remoting boundaries.
    /// </summary>
    [Serializable()]
    public class PluginException : Exception
    {
        /// <summary>
        /// The three standard constructors mirror Exception so callers can use the usual patterns.
        /// </summary>
        public PluginException() : base() { }
        public PluginException(string message) : base(message) { }
        public PluginException(string message, System.Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client.
        protected PluginException(SerializationInfo info,
                        StreamingContext context) : base(info, context) { }
    }
}
