using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Configuration class.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed")]
    public class Configuration
    {
        /// <summary>
        /// Keyed by item name, so each name appears at most once.
        /// </summary>
        private Dictionary<string, ConfigurationItem> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        public Configuration()
        {
            items = new Dictionary<string, ConfigurationItem>();
        }

        private string targets;

        /// <summary>
        /// Gets or sets the targets.
        /// </summary>
        /// <value>The targets.</value>
        [XmlAttribute("Targets")]
        public string Targets
        {
            get
            {
                return targets;
            }
            set
            {
                targets = value;
            }
        }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>The settings.</value>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reviewed")]
        [XmlElement("Setting", typeof(ConfigurationItem))]
        public ConfigurationItem[] Settings
        {
            get
            {
                // Returns a new array each time; changing it does not change the stored items.
                return items.Values.ToArray();
            }
            set
            {
                // Replaces all items; a null value leaves the configuration empty, and duplicate
                // names throw.
                items.Clear();
                if (value == null) return;
                foreach (var c in value)
                {
                    items.Add(c.Name, c);
                }
            }
        }

        /// <summary>
        /// Adds the specified item. If replace is true and an item exists with the given name, then it is replaced.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="replace">if set to <c>true</c> [replace].</param>
        public void AddItem(ConfigurationItem item, bool replace)
        {
            // With replace false, an existing item with the same name is kept.
            if (replace || !items.ContainsKey(item.Name))
            {
                items[item.Name] = item;
            }
        }

        /// <summary>
        /// Remove the configuration item by name, if it exists
        /// </summary>
        /// <param name="name">Name of the configuration item</param>
        public void Remove(string name)
        {
            if (items.ContainsKey(name))
            {
                items.Remove(name);
            }
        }
    }
}
