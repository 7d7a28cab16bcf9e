using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.Preferences;


namespace DortaTor.Csa.PluginManagement.ViewModels
{
    /// <summary>
    /// Provides a view model for <see cref="PackageSource"/>.
    /// </summary>
    public class PackageSourceFilterViewModel : ViewModelBase
    {
        #region Fields

        private readonly PackageProvider provider;
        private readonly ObservableCollection<PackageSourceViewModel> sources = new ObservableCollection<PackageSourceViewModel>();
        private readonly UserPreferencesConfiguration userPreferences;
        private bool isExpanded;
        private PackageSourceViewModel selectedSource; 
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageSourceFilterViewModel"/> class.
        /// </summary>
        public PackageSourceFilterViewModel()
        {
        } 

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageSourceFilterViewModel"/> class.
        /// </summary>
        /// <param name="provider">The <see cref="CsaPackageSource"/> provider.</param>
        /// <param name="state">The <see cref="PackageState"/>.</param>
        /// <param name="userPreferences">User preferences configuration.</param>
        public PackageSourceFilterViewModel(PackageProvider provider, PackageState state, UserPreferencesConfiguration userPreferences)
        {
            // Both the provider and the preferences are required because every source view model
            // is built from them; the parameterless constructor leaves them null, and such an
            // instance must never be disposed.
            provider.AssertNotNull("provider");
            userPreferences.AssertNotNull("userPreferences");

            this.provider = provider;
            this.userPreferences = userPreferences;

            // Binding code sees only this read-only wrapper, so the private collection is the
            // single place where sources are added or removed.
            this.Sources = new ReadOnlyObservableCollection<PackageSourceViewModel>(this.sources);

            // The Installed filter shows only the source named "all", matched without regard to
            // case, and never follows later provider changes. Every other state mirrors the whole
            // provider list and stays subscribed.
            if (state == PackageState.Installed)
            {
                // Add a single 'All' source
                this.provider.Sources
                    .Where(s => s.Name.EqualsOrdinal("all", ignoreCase: true))
                    .ForEach(this.AddSource);
            }
            else
            {
                // Subscribe to CsaPackageSource collection changes
                this.provider.Sources.CollectionChanged += this.OnProviderSourcesChanged;

                // Populate initial sources
                this.provider.Sources
                    .Select(s => new PackageSourceViewModel(s, this.userPreferences))
                    .ForEach(this.sources.Add);
            }

            // If no source qualifies, for example no "all" source exists, the selection stays
            // null.
            this.selectedSource = this.Sources.FirstOrDefault();
            this.State = state;
            // Any state other than Installed or Available is labelled as updates.
            this.Name = state == PackageState.Installed
                ? "Installed Packages"
                : (state == PackageState.Available ? "Available Packages" : "Available Updates");
        } 
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the filter.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the state of the <see cref="CsaPackage"/>.
        /// </summary>
        public PackageState State
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the sources.
        /// </summary>
        public ReadOnlyObservableCollection<PackageSourceViewModel> Sources
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the selected source.
        /// </summary>
        public PackageSourceViewModel SelectedSource
        {
            get => this.selectedSource;
            set
            {
                // The change is raised only on a real change, so assigning the current source
                // again from the collection handler raises nothing.
                if (!Equals(this.selectedSource, value))
                {
                    this.selectedSource = value;
                    this.OnPropertyChanged(nameof(this.SelectedSource));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the source filter is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => this.isExpanded;
            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.OnPropertyChanged(nameof(this.IsExpanded));
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Flag indicating whether or not to dispose the object.</param>
        protected override void Dispose(bool disposing)
        {
            // The unsubscribe runs even for the Installed filter, which never subscribed; removing
            // a handler that was never added has no effect.
            if (disposing)
            {
                // Unsubscribe from collection changes
                this.provider.Sources.CollectionChanged -= this.OnProviderSourcesChanged;

                // Dispose any source views
                this.sources.ToList().ForEach(this.RemoveSource);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The lists are reconciled by comparing contents rather than reading the event arguments,
        /// so adds, removes, moves and resets are all handled the same way. The removals come
        /// first, so a view model whose source has gone is disposed before any replacement is
        /// built.
        /// </summary>
        private void OnProviderSourcesChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Remove any source view models not in view model collection
            this.sources
                .Where(s => !this.provider.Sources.Contains(s.Source))
                .ToList()
                .ForEach(RemoveSource);

            // Add any new CsaPackageSources not in the view model collection
            this.provider.Sources
                .Where(ps => !this.sources.Any(s => ps.Equals(s.Source)))
                .ToList()
                .ForEach(this.AddSource);

            // Update selected source
            this.SelectedSource = this.Sources.FirstOrDefault(s => Equals(this.SelectedSource, s)) ?? this.Sources.FirstOrDefault();
        }

        /// <summary>
        /// Duplicates are ignored: a source already wrapped in a view model is not wrapped again.
        /// </summary>
        private void AddSource(CsaPackageSource source)
        {
            if (!this.sources.Any(s => s.Source.Equals(source)))
            {
                var sourceViewModel = new PackageSourceViewModel(source, this.userPreferences);
                this.sources.Add(sourceViewModel);
            }
        }

        /// <summary>
        /// The view model is removed before it is disposed, so bindings never see a disposed item
        /// still in the list.
        /// </summary>
        private void RemoveSource(PackageSourceViewModel source)
        {
            this.sources.Remove(source);
            source.Dispose();
        } 
        #endregion
    }
}
