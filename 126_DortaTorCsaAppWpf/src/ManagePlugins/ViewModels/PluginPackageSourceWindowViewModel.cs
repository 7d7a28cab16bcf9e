/*
 * Splits the stored plugin package sources into an active list and an available list for editing,
 * then writes them back as one list on Commit. When the stored list is empty, a single inactive
 * source pointing at PluginManager.PluginRepositoryPath is offered instead. Commit sets IsActive
 * from the list each source ends up in, so moving a source between the two lists is what activates
 * or deactivates it.
 */
using System.Linq;
using System.Xml.Serialization;
namespace DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels
{
    public sealed class PluginPackageSourceWindowViewModel : ViewModelBase
    {
        private bool isListItemSelected;
        private PluginPackageSourcesViewModel activeSource = new PluginPackageSourcesViewModel();
        private PluginPackageSourcesViewModel availableSources = new PluginPackageSourcesViewModel();

        #region Lifecycle

        public PluginPackageSourceWindowViewModel()
        {
            var allSources = PluginPackageSourcesViewModel.Deserialize();
            if (allSources.Count > 0)
            {
                foreach (var p in allSources)
                {
                    if (p.IsActive)
                    {
                        this.activeSource.Add(p);
                    }
                    else
                    {
                        this.availableSources.Add(p);
                    }
                }
            }
            else
            {
                // Only this seeded entry goes to the available list, so nothing is active until it
                // is moved across and committed.
                this.availableSources.Add(new PluginPackageSourceViewModel() { Name = "Production Source", Source = PluginManager.PluginRepositoryPath});
            }
        }

        #endregion

        #region Attributes
        public bool IsListItemSelected
        {
            get
            {
                return this.isListItemSelected;
            }
            set
            {
                this.isListItemSelected = value;
                this.OnPropertyChanged("IsListItemSelected");
            }
        }

        public PluginPackageSourcesViewModel ActiveSource
        {
            get 
            { 
                return activeSource; 
            }
        }

        public PluginPackageSourcesViewModel AvailableSources
        {
            get 
            { 
                return availableSources; 
            }
        }
        #endregion

        #region methods
        public void Commit()
        {
            var allSources = new PluginPackageSourcesViewModel();
            // Active sources are added first, then available ones; each source's IsActive is
            // overwritten to match its list before Serialize receives the combined list.
            foreach (var s in this.activeSource.AsEnumerable())
            {
                s.IsActive = true;
                allSources.Add(s);
            }
            foreach (var s in this.availableSources.AsEnumerable())
            {
                s.IsActive = false;
                allSources.Add(s);
            }
            PluginPackageSourcesViewModel.Serialize(allSources);
        }
        #endregion
    }
}
