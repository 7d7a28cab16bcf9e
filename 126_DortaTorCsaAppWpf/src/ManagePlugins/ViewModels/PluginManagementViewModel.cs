/*
 * Drives the plug-in management window. It owns three source filters (installed, available,
 * updates) and turns the expanded filter, its selected source and the search text into the package
 * list shown. It sends install, update or uninstall requests for the selected or all listed
 * packages to the package provider. SetFilter recomputes CurrentPackages and clears the selection
 * whenever a filter expands, the search text changes, ShowPackages is called or the provider
 * reports a new package list. Provider events are queued on the application dispatcher before they
 * touch the view model. Dispose detaches every handler and disposes the filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels
{
    public class PluginManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// The filters are fixed at construction in the order Installed, Available, Updates. The
        /// first one is the fallback whenever no filter is selected.
        /// </summary>
        private readonly List<PackageSourceFilterViewModel> packageSourceFilters = new List<PackageSourceFilterViewModel>();
        /// <summary>
        /// This list is changed in place by the SelectedPackages setter; the selected-package
        /// commands read it each time they are asked whether they can run.
        /// </summary>
        private readonly List<PluginPackage> selectedPackages = new List<PluginPackage>();
        private string searchText;
        private readonly PackageProvider provider;
        private readonly IMessageBoxService messageBoxService;
        private PackageSourceFilterViewModel selectedPackageSourceFilter;

        public PluginManagementViewModel(PackageProvider provider, EditSettingsCommand settingsCommand, IMessageBoxService messageBoxService)
        {
            provider.AssertNotNull("provider");
            settingsCommand.AssertNotNull("settingsCommand");
            messageBoxService.AssertNotNull("messageBoxService");
            this.messageBoxService = messageBoxService;
             this.provider = provider;
            this.provider.PackageListUpdated += this.OnProviderPackageListUpdated;
            this.provider.ErrorEncountered += this.OnProviderErrorEncountered;
            this.provider.RestartRequired += this.OnProviderRestartRequired;
            this.provider.PropertyChanged += OnProviderPropertyChanged;

            this.packageSourceFilters.Add(new PackageSourceFilterViewModel(provider, PackageState.Installed));
            this.packageSourceFilters.Add(new PackageSourceFilterViewModel(provider, PackageState.Available));
            this.packageSourceFilters.Add(new PackageSourceFilterViewModel(provider, PackageState.Updates));
            // Handlers are attached before the first filter is expanded, so the next line runs
            // SetFilter through OnSourceFilterPropertyChanged. That fills CurrentPackages for the
            // Installed filter before the commands that read it are created.
            this.packageSourceFilters.ForEach(f => f.PropertyChanged += this.OnSourceFilterPropertyChanged);
            this.packageSourceFilters.First().IsExpanded = true;
            this.RefreshCommand = new Command(this, o => true, o => this.provider.Refresh(null));
            this.CancelCommand = new Command(this, o => true, o => this.provider.Cancel());
            this.SettingsCommand = new Command(this, o => true, o => settingsCommand.Execute("Plugins"));
            // The Selected variants can run only while at least one package is selected. The All
            // variants act on every package currently listed.
            this.UninstallSelectedCommand = new Command(
                this, o => this.selectedPackages.Any(), o => this.PerformAction(this.selectedPackages, PackageProviderAction.Uninstall));
            this.UninstallAllCommand = new Command(
                this, o => this.CurrentPackages.Any(), o => this.PerformAction(this.CurrentPackages, PackageProviderAction.Uninstall));
            this.InstallSelectedCommand = new Command(
                this, o => this.selectedPackages.Any(), o => this.PerformAction(this.selectedPackages, PackageProviderAction.Install));
            this.UpdateSelectedCommand = new Command(
                this, o => this.selectedPackages.Any(), o => this.PerformAction(this.selectedPackages, PackageProviderAction.Update));
            this.UpdateAllCommand = new Command(
                this, o => this.CurrentPackages.Any(), o => this.PerformAction(this.CurrentPackages, PackageProviderAction.Update));
            this.ClearSearchTextCommand = new Command(
                this, o => !string.IsNullOrEmpty(this.SearchText), o => this.SearchText = string.Empty);
        }

        public ICommand RefreshCommand { get; private set; }
        
        public ICommand CancelCommand { get; private set; }
        
        public ICommand SettingsCommand { get; private set; }

        public ICommand UninstallSelectedCommand { get; private set; }

        public ICommand UninstallAllCommand { get; private set; }

        public ICommand InstallSelectedCommand { get; private set; }

        public ICommand UpdateSelectedCommand { get; private set; }

        public ICommand ClearSearchTextCommand { get; private set; }

        public ICommand UpdateAllCommand { get; private set; }

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                // A change recomputes the list for the selected filter, and that recompute also
                // clears the selection.
                if (this.searchText != value)
                {
                    this.searchText = value;
                    this.OnPropertyChanged(() => this.SearchText);
                    this.SetFilter(this.SelectedPackageSourceFilter);
                }
            }
        }

        /// <summary>
        /// This value is read from the provider on each access; OnProviderPropertyChanged forwards
        /// the provider's change notification for it.
        /// </summary>
        public bool IsBusy { get { return this.provider.IsBusy; } }

        public IEnumerable<PackageSourceFilterViewModel> PackageSourceFilters { get { return this.packageSourceFilters.AsReadOnly(); } }
        
        public PackageSourceFilterViewModel SelectedPackageSourceFilter
        {
            get
            {
                return this.selectedPackageSourceFilter;
            }
            set
            {
                // PropertyChanged is raised on every set, even for the same value, and the package
                // list is not recomputed here.
                this.selectedPackageSourceFilter = value;
                this.OnPropertyChanged(() => this.SelectedPackageSourceFilter);
            }
        }

        /// <summary>
        /// This is evaluated from CurrentPackages on each read; SetFilter raises its notification
        /// together with CurrentPackages.
        /// </summary>
        public bool FoundPackages { get { return this.CurrentPackages.Any(); } }

        public IEnumerable<PluginPackage> CurrentPackages { get; private set; }

        public PluginPackage CurrentPackage 
        { 
            // Returns null when zero or several packages are selected.
            get { return this.selectedPackages.Count == 1 ? this.selectedPackages.First() : null; } 
        }

        public IEnumerable<PluginPackage> SelectedPackages 
        {
            get { return this.selectedPackages; }
            set
            {
                // The selection is replaced by clearing and then adding; a null value makes
                // AddRange throw after the list has already been cleared.
                this.selectedPackages.Clear();
                this.selectedPackages.AddRange(value);
                this.OnPropertyChanged(() => this.SelectedPackages);
                this.OnPropertyChanged(() => this.CurrentPackage);
            }
        }

        public void ShowPackages(PackageState state)
        {
            var filter = this.packageSourceFilters.FirstOrDefault(f => f.State == state);
            // A state with no matching filter sets the selected filter to null and leaves the list
            // unchanged.
            this.SelectedPackageSourceFilter = filter;
            if (filter != null)
            {
                // First throws if the filter has no sources.
                filter.SelectedSource = filter.Sources.First();
                // Setting an empty search text already calls SetFilter when the text changes; the
                // explicit call below covers the case where the text was already empty.
                this.SearchText = string.Empty;
                this.SetFilter(filter);
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.provider.PackageListUpdated -= this.OnProviderPackageListUpdated;
                this.provider.RestartRequired -= this.OnProviderRestartRequired;
                this.provider.ErrorEncountered -= this.OnProviderErrorEncountered;
                this.provider.PropertyChanged -= this.OnProviderPropertyChanged;
                this.packageSourceFilters.ForEach(f => f.PropertyChanged -= this.OnSourceFilterPropertyChanged);
                this.packageSourceFilters.ForEach(f => f.Dispose());
            }
            base.Dispose(disposing);
        }        

        private void OnProviderPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.EqualsOrdinal("IsBusy"))
            {
                this.OnPropertyChanged(() => this.IsBusy);
            }                
        }
            
        private void SetFilter(PackageSourceFilterViewModel filter)
        {
            // A null filter falls back to the Installed filter, the first in the list.
            filter = filter ?? this.packageSourceFilters.FirstOrDefault();
            if (filter != null)
            {
                // Expanding a collapsed filter raises its PropertyChanged, which re-enters
                // SetFilter once with the same filter. The inner call finds the filter already
                // expanded, so the recursion stops there. Collapsing the other filters re-enters
                // nothing, because the handler ignores collapsed filters.
                filter.IsExpanded = true;
                this.packageSourceFilters.Where(f => !f.Equals(filter)).ToList().ForEach(f => f.IsExpanded = false);
                this.SelectedPackageSourceFilter = filter;
                var source = this.SelectedPackageSourceFilter == null ? null : this.SelectedPackageSourceFilter.SelectedSource;
                // When no source is selected, the list is empty and the provider is not queried.
                this.CurrentPackages = source == null
                    ? Enumerable.Empty<PluginPackage>()
                    : this.provider.GetPackages(this.SelectedPackageSourceFilter.State, source, this.SearchText);
                this.OnPropertyChanged(() => this.CurrentPackages);
                this.OnPropertyChanged(() => this.FoundPackages);
                // The selection is cleared on every recompute, so the selected-package commands
                // stay unavailable until a new selection is set.
                this.SelectedPackages = Enumerable.Empty<PluginPackage>();
            }
            this.OnPropertyChanged(() => this.SelectedPackageSourceFilter);
        }

        private void OnSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var filter = sender as PackageSourceFilterViewModel;
            // The handler reacts to any property of an expanded filter, so choosing another source
            // there also reloads the list.
            if (filter != null && filter.IsExpanded)
            {
                this.SetFilter(filter);
            }
        }

        private void OnProviderPackageListUpdated(object sender, EventArgs<PackageSource> args)
        {
            // The handler reloads the selected filter, or the first filter if none is selected,
            // whichever source the provider reports as updated.
            this.ThreadSafeAction(() => this.SetFilter(this.SelectedPackageSourceFilter));
        }

        private void OnProviderRestartRequired(object sender, EventArgs<string> args)
        {
            this.ThreadSafeAction(
                () => this.messageBoxService.Show(
                    args.Data, "Manage Plugins", MessageBoxButton.OK, MessageBoxImage.Information));
        }

        private void OnProviderErrorEncountered(object sender, EventArgs<string> args)
        {
            this.ThreadSafeAction(
                () => this.messageBoxService.Show(
                    args.Data, "Manage Plugins Error", MessageBoxButton.OK, MessageBoxImage.Error));
        }

        private void ThreadSafeAction(Action action)
        {
            // BeginInvoke queues the action without waiting, so the provider's calling thread is
            // not held up by a message box or a reload.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void PerformAction(IEnumerable<PluginPackage> packages, PackageProviderAction action)
        {
            // The package infos are copied into a list before the call; a null or empty sequence
            // sends nothing to the provider.
            var infos =
                packages == null ? null : (from package in packages select package.PackageInfo).ToList();

            if (infos != null && infos.Any())
            {
                this.provider.PerformAction(action, infos);
            }            
        }        
    }
}
