/*
 * Presents the package sources for one package state as an expandable group with one selected
 * source. For installed packages the list is a snapshot holding only the sources whose name
 * matches "all". For available packages and updates it is the provider's live Sources collection.
 * When that collection changes, the current selection is kept if it is still present; otherwise
 * the first source is selected. Dispose detaches from the provider's collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DortaTor.Csa.Package;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels
{
    public class PackageSourceFilterViewModel : ViewModelBase
    {
        private readonly PackageProvider provider;
        private bool isExpanded;
        private PackageSource selectedSource;
        
        public PackageSourceFilterViewModel(PackageProvider provider, PackageState state)
        {
            provider.AssertNotNull("provider");
            this.provider = provider;
            if (state == PackageState.Installed)
            {
                var sources = this.provider.Sources.Where(s => s.Name.EqualsOrdinal("all", true));
                // The snapshot is taken once, so sources the provider adds later never appear in
                // the Installed list.
                this.Sources = new ReadOnlyObservableCollection<PackageSource>(new ObservableCollection<PackageSource>(sources));
            }
            else
            {
                ((INotifyCollectionChanged)this.provider.Sources).CollectionChanged += this.OnProviderSourcesChanged;
                this.Sources = this.provider.Sources;
            }
            // SelectedSource is null when there are no sources.
            this.selectedSource = this.Sources.FirstOrDefault();
            this.State = state;
            // Any state other than Installed or Available gets the updates label.
            this.Name = state == PackageState.Installed ? "Installed Packages" : (state == PackageState.Available ? "Available Packages" : "Available Updates");
        }

        public string Name { get; private set; }

        public PackageState State { get; private set; }

        public ReadOnlyObservableCollection<PackageSource> Sources { get; private set; }

        public PackageSource SelectedSource
        {
            get
            {
                return this.selectedSource;
            }
            set
            {
                // PropertyChanged is raised only when the value differs, so reassigning the same
                // source notifies nobody.
                if (!object.Equals(this.selectedSource, value))
                {
                    this.selectedSource = value;
                    this.OnPropertyChanged(() => this.SelectedSource);
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.OnPropertyChanged(() => this.IsExpanded);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing also runs for the Installed filter, which never subscribed; removing a
            // handler that was never added has no effect.
            if (disposing)
            {
                ((INotifyCollectionChanged)this.provider.Sources).CollectionChanged -= this.OnProviderSourcesChanged;
            }
            base.Dispose(disposing);
        }

        private void OnProviderSourcesChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // If the old selection is still in Sources, it is found again and kept. If it was
            // removed, or was null, the first source is taken, or null when the list is empty.
            this.SelectedSource = this.Sources.FirstOrDefault(s => object.Equals(this.SelectedSource, s)) ?? this.Sources.FirstOrDefault();
        }        
    }
}
