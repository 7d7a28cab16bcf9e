namespace DortaTor.Csa.App.Wpf.ManagePlugins
{
    using System.Xml.Serialization;

    /// <summary>
    /// This class is a deserialized version of the xml file,
    /// and represents the plugin source.
    /// </summary>
    public class PluginPackageSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// The plugin package source name.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// The source.
        /// </summary>
        private string source = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPackageSourceViewModel"/> class.
        /// </summary>
        public PluginPackageSourceViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the plugin package source name.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            // Name is stored as an XML attribute; a source named with the "Production" prefix has
            // its Source overwritten by PluginManager.
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        [XmlAttribute("Source")]
        public string Source
        {
            get
            {
                return this.source;
            }

            set
            {
                this.source = value;
                this.OnPropertyChanged("Source");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this one is source is active.
        /// </summary>
        [XmlAttribute("IsActive")]
        public bool IsActive { get; set; }
    }
}
