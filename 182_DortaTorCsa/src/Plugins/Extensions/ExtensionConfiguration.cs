using System.Xml.Linq;

namespace DortaTor.Csa.Plugins.Extensions
{
    /// <summary>
    /// Encapsulates an extension configuration element.
    /// </summary>
    public class ExtensionConfiguration
    {
        private XElement element;

        /// <summary>
        /// Element may be null when the configuration holds no element.
        /// </summary>
        internal ExtensionConfiguration(XElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// Gets the configuration element.
        /// </summary>
        public XElement Element { get { return element; } }
    }
}
