/*
 * A WPF view model that lists plug-in packages from a PackageProvider and runs install, update and
 * uninstall actions on them. SetFilter is the central path: it queries the provider with the
 * chosen filter's state and source, the enabled category names and the search term, refills the
 * shown list, and reselects the packages chosen before. Search text, category toggles and filter
 * changes all lead back to SetFilter. Provider events are queued onto the UI dispatcher, and the
 * isUpdatingFilter flag stops refreshes from re-entering SetFilter. A snapshot of installed
 * packages feeds the dependency warning shown before an uninstall.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Enumerations;
using DortaTor.Csa.UI.Views;
using IPackageLicense = DortaTor.Csa.Package.IPackageLicense;
using MessageBoxButton = DortaTor.Csa.Dialogs.MessageBoxButton;
using MessageBoxImage = DortaTor.Csa.Dialogs.MessageBoxImage;
using MessageBoxResult = DortaTor.Csa.Dialogs.MessageBoxResult;

namespace DortaTor.Csa.PluginManagement.ViewModels;

public class PluginManagementViewModel : ViewModelBase
{
    /// <summary>
    /// Holds the package data and also the category and pre-release flags, so the toggle properties
    /// below change provider state rather than local state. The parameterless constructor leaves
    /// this and the other dependencies unset.
    /// </summary>
    private readonly PackageProvider provider;
    private readonly IMessageBoxService messageBoxService;
    private readonly UserPreferencesConfiguration userPreferences;
    /// <summary>
    /// Taken only around the clear-and-refill of currentPackages in SetFilter.
    /// </summary>
    private readonly object packagesLockObject = new();
    /// <summary>
    /// Filled in the constructor in the order Installed, Available, Updates. SetFilter falls back
    /// to the first entry when it is given null, so that order decides the default view.
    /// </summary>
    private readonly List<PackageSourceFilterViewModel> packageSourceFilters = new();
    /// <summary>
    /// Backing store for CurrentPackages. SetFilter clears and refills it rather than replacing the
    /// instance, so any bound wrapper keeps working.
    /// </summary>
    private readonly ObservableCollection<PluginPackage> currentPackages = new();
    private PackageSourceFilterViewModel selectedPackageSourceFilter;
    private PluginPackage currentPackage;
    private string searchText;
    private IFileViewerFactory fileViewerFactory;
    /// <summary>
    /// True while SetFilter runs. The filter PropertyChanged handler and the package-list handler
    /// check it, because SetFilter itself changes IsExpanded and SelectedSource-related state on
    /// the filters, and those changes would otherwise start a nested refresh.
    /// </summary>
    private bool isUpdatingFilter;
    /// <summary>
    /// Kept here rather than on the provider. It is applied after the provider query by keeping
    /// only packages with IsKeyPlugin set.
    /// </summary>
    private bool showKeyPackages;

    /// <summary>
    /// Every installed package in all four categories, whatever the toggles say. It is read only by
    /// the dependency check and is rebuilt in the constructor, after PerformAction reaches the
    /// provider, and after a hardware-id install.
    /// </summary>
    private List<PluginPackage> installedPackages = new();

    /// <summary>
    /// The multi-selection. Its CollectionChanged handler keeps CurrentPackage inside this
    /// collection.
    /// </summary>
    public ObservableCollection<PluginPackage> SelectedPackages { get; } = new();

    #region ** constructors

    public PluginManagementViewModel()
    {
    }

    /// <summary>
    /// Wires the provider events that Dispose later removes, builds the three source filters and
    /// the commands, then seeds reader status and the installed snapshot. fileViewerFactory is
    /// stored without a null check.
    /// </summary>
    public PluginManagementViewModel(PackageProvider provider, EditSettingsCommand settingsCommand, IMessageBoxService messageBoxService, IFileViewerFactory fileViewerFactory, UserPreferencesConfiguration userPreferences)
    {
        provider.AssertNotNull("provider");
        settingsCommand.AssertNotNull("settingsCommand");
        messageBoxService.AssertNotNull("messageBoxService");
        userPreferences.AssertNotNull("userPreferences");

        this.messageBoxService = messageBoxService;
        this.userPreferences = userPreferences;
        this.provider = provider;
        this.provider.PackageListUpdated += OnProviderPackageListUpdated;
        this.provider.ErrorEncountered += OnProviderErrorEncountered;
        this.provider.RestartRequired += OnProviderRestartRequired;
        this.provider.PropertyChanged += OnProviderPropertyChanged;
        this.provider.UpdatedLicenses += OnProviderUpdatedLicenses;
        this.provider.ReaderStatusChanged += OnReaderStatusChanged;

        // Order matters: SetFilter's null fallback picks the first filter, which is Installed.
        packageSourceFilters.Add(new(provider, PackageState.Installed, this.userPreferences));
        packageSourceFilters.Add(new(provider, PackageState.Available, this.userPreferences));
        packageSourceFilters.Add(new(provider, PackageState.Updates, this.userPreferences));

        packageSourceFilters.ForEach(f => f.PropertyChanged += OnSourceFilterPropertyChanged);

        // The "All" commands act on CurrentPackages, which is the filtered list on screen, not on
        // every installed package. UninstallSelectedCommand goes through the dependency check, but
        // UninstallAllCommand calls PerformAction directly.
        this.RefreshCommand = new Command(this, _ => true, _ => this.provider.Refresh(null));
        this.CancelCommand = new Command(this, _ => true, _ => this.provider.Cancel());
        this.SettingsCommand = new Command(this, _ => true, _ => settingsCommand.Execute("Plug-ins"));
        this.InstallSelectedCommand = new Command(this, _ => SelectedPackages.Any(p => p.CanInstall), _ => this.PerformAction(SelectedPackages.Where(p => p.CanInstall), PackageProviderAction.Install));
        this.UninstallSelectedCommand = new Command(this, _ => SelectedPackages.Any(p => p.CanRemove), _ => this.CheckForDependenciesAndUninstall(SelectedPackages.Where(p => p.CanRemove)));
        this.UninstallAllCommand = new Command(this, _ => CurrentPackages.Any(p => p.CanRemove), _ => this.PerformAction(CurrentPackages.Where(p => p.CanRemove), PackageProviderAction.UninstallAll));
        this.UninstallAndReplaceCommand = new Command(this, _ => SelectedPackages.Any(p => !string.IsNullOrEmpty(p.PackageInfo.PackageTags.ReplacementPluginId)), _ => this.PerformAction(SelectedPackages.Where(p => p.CanRemove), PackageProviderAction.UninstallAndReplace));
        this.UninstallAndReplaceAllCommand = new Command(this, _ => CurrentPackages.Any(p => !string.IsNullOrEmpty(p.PackageInfo.PackageTags.ReplacementPluginId)), _ => this.PerformAction(CurrentPackages.Where(p => p.CanRemove), PackageProviderAction.UninstallAndReplace));
        this.UpdateSelectedCommand = new Command(this, _ => SelectedPackages.Any(p => p.CanInstall), _ => this.PerformAction(SelectedPackages.Where(p => p.CanInstall), PackageProviderAction.Update));
        this.UpdateAllCommand = new Command(this, _ => CurrentPackages.Any(p => p.CanInstall), _ => this.PerformAction(CurrentPackages.Where(p => p.CanInstall), PackageProviderAction.Update));
        // Setting SearchText to empty goes through its setter, which re-runs SetFilter.
        this.ClearSearchTextCommand = new Command(this, _ => !string.IsNullOrEmpty(SearchText), _ => SearchText = string.Empty);

        this.SelectedPackages.CollectionChanged += this.SelectedPackagesOnCollectionChanged;
        this.fileViewerFactory = fileViewerFactory;

        // Setting ShowBoardPackages to true runs SetFilter only if the provider's flag was false.
        // With no filter selected yet, SetFilter then falls back to the Installed filter.
        this.UpdateReaderStatus();
        this.installedPackages = this.GetAllInstalledPackages();
        this.ShowBoardPackages = true;
    }

    #endregion

    #region ** properties

    public ICommand RefreshCommand { get; private set; }

    public ICommand CancelCommand { get; private set; }

    public ICommand SettingsCommand { get; private set; }

    public ICommand UninstallSelectedCommand { get; private set; }

    public ICommand UninstallAllCommand { get; private set; }

    public ICommand UninstallAndReplaceCommand { get; private set; }

    public ICommand UninstallAndReplaceAllCommand { get; private set; }

    public ICommand InstallSelectedCommand { get; private set; }

    public ICommand UpdateSelectedCommand { get; private set; }
    public ICommand ClearSearchTextCommand { get; private set; }

    public ICommand UpdateAllCommand { get; private set; }

    /// <summary>
    /// Any change re-queries the provider synchronously through SetFilter, using the current
    /// filter.
    /// </summary>
    public string SearchText
    {
        get => this.searchText;
        set
        {
            if (this.searchText != value)
            {
                this.searchText = value;
                this.OnPropertyChanged(nameof(this.SearchText));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    public bool IsBusy => this.provider.IsBusy;

    public IEnumerable<PackageSourceFilterViewModel> PackageSourceFilters => this.packageSourceFilters.AsReadOnly();

    /// <summary>
    /// The setter only raises the change notification and does not reload the list. Callers that
    /// need fresh contents go through SetFilter or ShowPackages.
    /// </summary>
    public PackageSourceFilterViewModel SelectedPackageSourceFilter
    {
        get => this.selectedPackageSourceFilter;
        set
        {
            if (this.selectedPackageSourceFilter != value)
            {
                this.selectedPackageSourceFilter = value;
                this.OnPropertyChanged(nameof(this.SelectedPackageSourceFilter));
            }
        }
    }

    public bool FoundPackages => this.CurrentPackages.Any();

    /// <summary>
    /// Each read creates a new read-only wrapper, but every wrapper views the same currentPackages
    /// instance.
    /// </summary>
    public ReadOnlyObservableCollection<PluginPackage> CurrentPackages => new(this.currentPackages);

    public PluginPackage CurrentPackage
    {
        get => this.currentPackage;
        set
        {
            if (this.currentPackage != value)
            {
                this.currentPackage = value;
                this.OnPropertyChanged(nameof(this.CurrentPackage));
            }
        }
    }

    /// <summary>
    /// Stored on the provider. A change re-runs SetFilter so the list reflects the new flag. The
    /// Show* toggles below follow the same pattern.
    /// </summary>
    public bool IsPreReleaseAvailable
    {
        get => this.provider.AllowPreRelease;
        set
        {
            if (this.provider.AllowPreRelease != value)
            {
                this.provider.AllowPreRelease = value;
                this.OnPropertyChanged(nameof(this.IsPreReleaseAvailable));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    public bool ShowObsoletePackages
    {
        get => this.provider.ShowObsolete;
        set
        {
            if (this.provider.ShowObsolete != value)
            {
                this.provider.ShowObsolete = value;
                this.OnPropertyChanged(nameof(this.ShowObsoletePackages));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    /// <summary>
    /// Each of the four category toggles adds or removes one name in GetAllowedPackages.
    /// </summary>
    public bool ShowBoardPackages
    {
        get => this.provider.ShowBoards;
        set
        {
            if (this.provider.ShowBoards != value)
            {
                this.provider.ShowBoards = value;
                this.OnPropertyChanged(nameof(this.ShowBoardPackages));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    public bool ShowChipPackages
    {
        get => this.provider.ShowChips;
        set
        {
            if (this.provider.ShowChips != value)
            {
                this.provider.ShowChips = value;
                this.OnPropertyChanged(nameof(this.ShowChipPackages));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    public bool ShowSupportPackages
    {
        get => this.provider.ShowSupport;
        set
        {
            if (this.provider.ShowSupport != value)
            {
                this.provider.ShowSupport = value;
                this.OnPropertyChanged(nameof(this.ShowSupportPackages));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    public bool ShowHardwarePackages
    {
        get => this.provider.ShowHardware;
        set
        {
            if (this.provider.ShowHardware != value)
            {
                this.provider.ShowHardware = value;
                this.OnPropertyChanged(nameof(this.ShowHardwarePackages));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    public bool ShowKeyPackages
    {
        get => this.showKeyPackages;
        set
        {
            if (this.showKeyPackages != value)
            {
                this.showKeyPackages = value;
                this.OnPropertyChanged(nameof(this.ShowKeyPackages));
                this.SetFilter(this.SelectedPackageSourceFilter);
            }
        }
    }

    #endregion

    /// <summary>
    /// Selects the filter for the given state even when none matches, which leaves the selection
    /// null. A matching filter is reset to its first source before the list reloads; First throws
    /// if the filter has no sources.
    /// </summary>
    public void ShowPackages(PackageState state)
    {
        var filter = this.SelectedPackageSourceFilter = this.packageSourceFilters.FirstOrDefault(f => f.State == state);

        if (filter != null)
        {
            filter.SelectedSource = filter.Sources.First();
            this.SetFilter(filter);
        }
    }

    /// <summary>
    /// Looks up the filter named "Available Packages" and its "Main Repository" source. It queries
    /// only the "Board" category, passing packageId where SetFilter passes the search term, and
    /// then installs every match. If the source is missing, PerformAction receives an empty list.
    /// </summary>
    public void InstallPluginByHardwareIdMatch(string packageId)
    {
        if (string.IsNullOrEmpty(packageId))
        {
            return;
        }

        var packageSource = this.packageSourceFilters.Where(sources => sources.Name.EqualsOrdinal("Available Packages")).FirstOrDefault();
        var source = packageSource.Sources.FirstOrDefault(s => s.Name.EqualsOrdinal("Main Repository"));
        IList<string> selectedFilters = new List<string> { "Board" };
        var pluginPackages = source is null ? new List<PluginPackage>() : this.provider.GetPackages(packageSource.State, selectedFilters, source.Source, packageId).ToList();
        this.PerformAction(pluginPackages, PackageProviderAction.Install);
        this.installedPackages = this.GetAllInstalledPackages();
    }

    /// <summary>
    /// Removes the same handlers the constructor added, so the provider no longer calls back into
    /// this instance.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.provider.PackageListUpdated -= OnProviderPackageListUpdated;
            this.provider.RestartRequired -= OnProviderRestartRequired;
            this.provider.ErrorEncountered -= OnProviderErrorEncountered;
            this.provider.PropertyChanged -= OnProviderPropertyChanged;
            this.provider.UpdatedLicenses -= OnProviderUpdatedLicenses;
            this.provider.ReaderStatusChanged -= OnReaderStatusChanged;

            this.packageSourceFilters.ForEach(f => f.PropertyChanged -= OnSourceFilterPropertyChanged);
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Only IsBusy is forwarded, because it is the one property here that reads straight through to
    /// the provider.
    /// </summary>
    private void OnProviderPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName.EqualsOrdinal(nameof(this.IsBusy)))
        {
            this.OnPropertyChanged(nameof(this.IsBusy));
        }
    }

    /// <summary>
    /// Rebuilds the shown list for the filter, then restores selection. Example: with "Foo.Bar"
    /// selected and the new list containing "foo.bar", the case-insensitive id match reselects it.
    /// Selected packages that are absent from the new list are dropped from the selection.
    /// </summary>
    private void SetFilter(PackageSourceFilterViewModel filter)
    {
        this.isUpdatingFilter = true;

        try
        {
            filter ??= this.packageSourceFilters.FirstOrDefault();

            if (filter != null)
            {
                // The ids are captured before the list is cleared, because clearing
                // currentPackages invalidates the old package objects as selection keys.
                var selected = this.SelectedPackages?.Select(p => p.PackageInfo.PackageId).ToArray();

                // Expanding one filter and collapsing the rest raises PropertyChanged on the
                // filters. OnSourceFilterPropertyChanged returns early on those events because
                // isUpdatingFilter is set.
                filter.IsExpanded = true;
                this.packageSourceFilters.Where(f => !f.Equals(filter)).ToList().ForEach(f => f.IsExpanded = false);

                this.SelectedPackageSourceFilter = filter;

                // Set the current packages to the filter source

                var source = this.SelectedPackageSourceFilter?.SelectedSource;
                // A blank search, or the literal "Search" in any casing, is treated as no search
                // term. For example, "search" queries unfiltered.
                var searchTerm = string.IsNullOrWhiteSpace(this.SearchText) || this.SearchText.EqualsIgnoreCase("Search")
                    ? string.Empty
                    : this.SearchText;

                var allowedPackages = this.GetAllowedPackages();
                // A filter without a selected source yields an empty list rather than a provider
                // call.
                var packages = source is null ? new List<PluginPackage>() : this.provider.GetPackages(this.SelectedPackageSourceFilter.State, allowedPackages, source.Source, searchTerm).ToList();
                if (this.ShowKeyPackages)
                {
                    packages = packages.Where(p => p.IsKeyPlugin).ToList();
                }

                lock (this.packagesLockObject)
                {
                    this.currentPackages.Clear();
                    packages.ForEach(this.currentPackages.Add);
                }

                this.OnPropertyChanged(nameof(this.FoundPackages));

                // Restore selections and currency

                this.SelectedPackages.Clear();

                if (selected != null)
                {
                    this.CurrentPackages.Where(p => selected.Contains(p.PackageInfo.PackageId, StringComparer.OrdinalIgnoreCase))
                        .ForEach(p => this.SelectedPackages.Add(p));
                }

                // Null when nothing was reselected.
                this.CurrentPackage = this.SelectedPackages.FirstOrDefault();
            }

            // Raised even when no filter exists, so bindings re-read the selection.
            this.OnPropertyChanged(nameof(this.SelectedPackageSourceFilter));
        }
        finally
        {
            this.isUpdatingFilter = false;
        }
    }

    /// <summary>
    /// Maps the enabled toggles to category names in a fixed order. With every toggle off, the
    /// provider receives an empty list.
    /// </summary>
    private IEnumerable<string> GetAllowedPackages()
    {
        var allowed = new List<string>();

        if (this.ShowBoardPackages)
        {
            allowed.Add("Board");
        }

        if (this.ShowChipPackages)
        {
            allowed.Add("Chip");
        }

        if (this.ShowSupportPackages)
        {
            allowed.Add("Support");
        }

        if (this.ShowHardwarePackages)
        {
            allowed.Add("Hardware");
        }

        return allowed;
    }

    /// <summary>
    /// Any property change on an expanded filter, such as picking another source, reloads the list
    /// from that filter. Changes on collapsed filters are ignored.
    /// </summary>
    private void OnSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (this.isUpdatingFilter)
        {
            return;
        }

        if (sender is PackageSourceFilterViewModel f && f.IsExpanded)
        {
            this.SetFilter(f);
        }
    }

    /// <summary>
    /// The flag is checked when the dispatcher runs the queued action, not when the event is
    /// raised.
    /// </summary>
    private void OnProviderPackageListUpdated(object sender, EventArgs args) => this.ThreadSafeAction(() =>
    {
        if (!this.isUpdatingFilter)
        {
            this.RefreshFilter();
        }
    });

    private void RefreshFilter() => this.SetFilter(this.SelectedPackageSourceFilter);

    private void OnProviderRestartRequired(object sender, EventArgs<string> args) => this.ThreadSafeAction(() => this.messageBoxService.Show(args.Data, "Manage Plug-ins", MessageBoxButton.OK, MessageBoxImage.Information));

    private void OnProviderErrorEncountered(object sender, EventArgs<string> args) => this.ThreadSafeAction(() => this.messageBoxService.Show(args.Data, "Manage Plug-ins Error", MessageBoxButton.OK, MessageBoxImage.Error));

    /// <summary>
    /// Each license opens a modal viewer in turn. A null dialog result counts as declined. After
    /// every license is answered, the list reloads so accepted packages show their new state.
    /// </summary>
    private void OnProviderUpdatedLicenses(object sender, EventArgs<List<IPackageLicense>> args) => this.ThreadSafeAction(() =>
                                                                                                                             {
                                                                                                                                 foreach (var license in args.Data)
                                                                                                                                 {
                                                                                                                                     FileViewer licenseViewer = this.fileViewerFactory.Create("Plug-in License", license.LicenseUri.LocalPath, true);
                                                                                                                                     licenseViewer.Topmost = true;
                                                                                                                                     licenseViewer.Activate();
                                                                                                                                     licenseViewer.Focus();
                                                                                                                                     bool accepted = licenseViewer.ShowDialog().GetValueOrDefault();
                                                                                                                                     this.provider.AcceptLicense(license, accepted);
                                                                                                                                 }

                                                                                                                                 this.RefreshFilter();
                                                                                                                             });

    /// <summary>
    /// Runs on the thread that raised the event, without dispatching. It updates IsReading on the
    /// matching source entries of the Available and Updates filters, skipping the aggregate "All"
    /// entries. Matching is by SourceUri.
    /// </summary>
    private void OnReaderStatusChanged(object sender, EventArgs args)
    {
        if (sender is CsaPackageSource source && this.provider.TryGetReaderStatus(source.SourceUri, source.Name, out var isReading))
        {
            this.PackageSourceFilters.Where(f => f.State != PackageState.Installed)
                .ForEach(
                    f => f.Sources.Where(s => !s.Name.EqualsOrdinal("All", true) && Equals(s.Source.SourceUri, source.SourceUri))
                        .ForEach(s => s.IsReading = isReading));
        }
    }

    /// <summary>
    /// BeginInvoke queues the action asynchronously, so the caller returns before the action runs.
    /// </summary>
    private void ThreadSafeAction(Action action) => Application.Current.Dispatcher.BeginInvoke(action);

    /// <summary>
    /// The packages argument is often a deferred Where query, so it is evaluated once for the
    /// signature check and again by the provider.
    /// </summary>
    private void PerformAction(IEnumerable<PluginPackage> packages, PackageProviderAction action)
    {
        if (action is PackageProviderAction.Install or PackageProviderAction.Update)
        {
            if (packages.Any(p => p.PluginHasSignatureErrors))
            {
                FileViewer licenseViewer = new("EULA for Unapproved Plug-ins",
                    @"Security\UnapprovedPluginsEULA.rtf", FileViewerFileFormat.Rtf, true)
                { Topmost = true };
                licenseViewer.Activate();
                licenseViewer.Focus();
                var accepted = licenseViewer.ShowDialog();
                // Only an explicit false cancels. A null result from ShowDialog lets the install
                // go ahead.
                if (accepted == false) return;
            }
        }
        this.provider.PerformAction(action, packages);
        this.installedPackages = this.GetAllInstalledPackages();
    }

    /// <summary>
    /// Writes the backing field directly so the setter's equality check cannot skip the
    /// notification, then always raises CurrentPackage. When the current package was deselected,
    /// the first remaining selection or null replaces it.
    /// </summary>
    private void SelectedPackagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        if (!this.SelectedPackages.Contains(this.CurrentPackage))
        {
            this.currentPackage = this.SelectedPackages.FirstOrDefault();
        }

        this.OnPropertyChanged(nameof(this.CurrentPackage));
    }

    /// <summary>
    /// Collects the installed packages whose dependency list contains an id being removed, skipping
    /// the package itself; that self-comparison is a case-sensitive string.Equals. For example,
    /// removing A while B and C depend on A lists B and C. Only Yes uninstalls. No falls through
    /// the switch and Cancel returns, so both leave everything in place.
    /// </summary>
    private void CheckForDependenciesAndUninstall(IEnumerable<PluginPackage> packagesToUninstall)
    {
        var dependentPackageNames = new List<string>();
        packagesToUninstall.ForEach(
            packageToUninstall =>
            {
                // A package that depends on several removed ones is added more than once. Distinct
                // in the message collapses the duplicates.
                dependentPackageNames.AddRange(
                    from pkg in this.installedPackages
                    where !pkg.PackageInfo.PackageId.Equals(packageToUninstall.PackageInfo.PackageId)
                          && pkg.PackageDependecies.Contains(packageToUninstall.PackageInfo.PackageId)
                    select pkg.PackageInfo.PackageId);
            });

        if (dependentPackageNames.Count > 0)
        {
            var messageBoxParameters = new MessageBoxParameters
            (
                "You have selected to uninstall the following packages:\n\n" +
                $"{string.Join(Environment.NewLine, packagesToUninstall.Select(p => p.PackageInfo.PackageId)).Trim()}\n\n" +
                $"The following packages are dependent on the above, and uninstalling the dependency packages may lead to them becoming unstable or non-functional:\n\n" +
                $"{string.Join(Environment.NewLine, dependentPackageNames.Distinct()).Trim()}\n\n" +
                "Do you want to continue and uninstall the selected dependency packages?\n\n",
                "Dependent Packages Warning", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning
            );
            var result = this.messageBoxService.ShowMessageBox(messageBoxParameters);
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return;
                case MessageBoxResult.Yes:
                    this.PerformAction(packagesToUninstall, PackageProviderAction.UninstallAll);
                    break;
            }
        }
        else
        {
            this.PerformAction(packagesToUninstall, PackageProviderAction.UninstallAll);
        }
    }

    /// <summary>
    /// The initial pass, run from the constructor. It covers every non-"All" source of the
    /// non-Installed filters and leaves IsReading unchanged where the provider has no status.
    /// </summary>
    private void UpdateReaderStatus()
    {
        this.PackageSourceFilters.Where(f => f.State != PackageState.Installed)
            .ForEach(
                f => f.Sources.Where(s => !s.Name.EqualsOrdinal("All", true))
                    .ForEach(
                        s =>
                        {
                            if (this.provider.TryGetReaderStatus(s.Source.SourceUri, s.Name, out var isReading))
                            {
                                s.IsReading = isReading;
                            }
                        }));
    }

    /// <summary>
    /// Builds a throwaway Installed filter only to borrow its default SelectedSource. It queries
    /// all four categories with a null search term and ignores ShowKeyPackages, so the snapshot
    /// does not depend on the user's toggles.
    /// </summary>
    private List<PluginPackage> GetAllInstalledPackages()
    {
        IEnumerable<string> allowedPackages = new List<string>
        {
            "Board",
            "Chip",
            "Support",
            "Hardware"
        };
        var filter = new PackageSourceFilterViewModel(this.provider, PackageState.Installed, this.userPreferences);
        return this.provider.GetPackages(PackageState.Installed, allowedPackages, filter.SelectedSource.Source, null).ToList();
    }
}
