namespace DortaTor.Csa.App.Wpf.ManagePlugins.Models
{
    /// <summary>
    /// Model class for plugin details view.
    /// </summary>
    public class PluginItemDetail : ViewModelBase
    {
        /// <summary>
        /// Name of the Plugin.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Title for this plugin.
        /// </summary>
        private string title = string.Empty;

        /// <summary>
        /// The package name.
        /// </summary>
        private string packageName = string.Empty;

        /// <summary>
        /// The plugin version.
        /// </summary>
        private string version = string.Empty;

        /// <summary>
        /// The description of the plen.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// The plugin dependencies.
        /// </summary>
        private string dependencies = string.Empty;

        /// <summary>
        /// search tags that apply to the plugin.
        /// </summary>
        private string tags = string.Empty;

        /// <summary>
        /// The plugin status.
        /// </summary>
        private string status = "Available for install";

        /// <summary>
        /// The is installed.
        /// </summary>
        private bool isInstalled;

        /// <summary>
        /// The is new version available.
        /// </summary>
        private bool isNewVersionAvailable;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            // Every setter raises PropertyChanged even when the value is unchanged, so bindings
            // refresh on each assignment.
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
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the name of the package.
        /// </summary>
        public string PackageName
        {
            get
            {
                return this.packageName;
            }

            set
            {
                this.packageName = value;
                this.OnPropertyChanged("PackageName");
            }
        }

        /// <summary>
        /// Gets or sets the version of the plugin.
        /// </summary>
        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
                this.OnPropertyChanged("Version");
            }
        }

        /// <summary>
        /// Gets or sets the description of the plugin.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the plugin dependencies.
        /// </summary>
        public string Dependencies
        {
            get
            {
                return this.dependencies;
            }

            set
            {
                this.dependencies = value;
                this.OnPropertyChanged("Dependencies");
            }
        }

        /// <summary>
        /// Gets or sets the tags that apply to the plugin.
        /// </summary>
        public string Tags
        {
            get
            {
                return this.tags;
            }

            set
            {
                this.tags = value;
                this.OnPropertyChanged("Tags");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether plugin is installed.
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                return this.isInstalled;
            }

            set
            {
                this.isInstalled = value;
                this.OnPropertyChanged("IsInstalled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether new plugin is available.
        /// </summary>
        public bool IsNewVersionAvailable
        {
            get
            {
                return this.isNewVersionAvailable;
            }

            set
            {
                this.isNewVersionAvailable = value;
                this.OnPropertyChanged("IsNewVersionAvailable");
            }
        }

        /// <summary>
        /// Gets or sets the status of the plugin.
        /// </summary>
        public string Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
                this.OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Provides a deep copy of a PluginItemDetail instance
        /// </summary>
        /// <returns>A deep copy</returns>
        public PluginItemDetail Clone()
        {
            // All properties are strings or bools, so copying the values gives a fully independent
            // object; setting them through the setters raises PropertyChanged on the new instance,
            // which has no listeners yet.
            PluginItemDetail clone = new PluginItemDetail
            {
                Dependencies = this.Dependencies,
                Description = this.Description,
                IsInstalled = this.IsInstalled,
                IsNewVersionAvailable = this.IsNewVersionAvailable,
                Name = this.Name,
                PackageName = this.PackageName,
                Status = this.Status,
                Tags = this.Tags,
                Title = this.Title,
                Version = this.Version
            };
            return clone;
        }
    }
}
