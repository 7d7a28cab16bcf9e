namespace DortaTor.Csa.PackageManagement.Package
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Package;
    using DortaTor.Csa.PackageManagement.Plugins;
    using DortaTor.Csa.Plugins;
    using NuGet.Common;
    using NuGet.Configuration;
    using NuGet.PackageManagement;
    using NuGet.Protocol.Core.Types;
    using NuGet.Resolver;
    using NuGet.Versioning;
    using PluginPackage = DortaTor.Csa.PackageManagement.Plugins.PluginPackage;

    /// <summary>
    /// Installs, updates and removes plug-in packages: it reads the installed plug-ins and the packages
    /// that the configured sources offer, and carries out the actions that the plug-in manager asks for.
    /// A package whose licence is not accepted is removed again.
    /// </summary>
    public class PackageProvider : INotifyPropertyChanged, IDisposable
    {
        private readonly PackageProviderConfiguration configuration;
        private readonly IPackageLicenseManager licenseManager;
        private readonly InstalledPackageSourceReader installedReader;
        private readonly Dictionary<CsaPackageSource, FeedPackageSourceReader> readers = new Dictionary<CsaPackageSource, FeedPackageSourceReader>();
        private readonly SemaphoreSlim busy = new SemaphoreSlim(1, 1);
        private readonly CsaPackageSource allSource;
        private readonly Dictionary<string, string> heldPackages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string heldPath;
        private bool allowPreRelease;
        private bool showObsolete;
        private bool showBoards = true;
        private bool showChips = true;
        private bool showSupport = true;
        private bool showHardware = true;
        private bool areUpdatesAvailable;
        private bool isBusy;
        private bool isDownloading;
        private bool isRestartRequired;
        private string downloadStatus = string.Empty;

        public PackageProvider(PackageProviderConfiguration configuration, PluginRepository pluginRepository, IPackageLicenseManager licenseManager, PluginXmlCache xmlCache = null)
        {
            configuration.AssertNotNull(nameof(configuration));
            licenseManager.AssertNotNull(nameof(licenseManager));

            this.configuration = configuration;
            this.licenseManager = licenseManager;
            this.installedReader = new InstalledPackageSourceReader(pluginRepository, xmlCache);
            this.InstallPath = this.installedReader.Source.Source;
            // Held beside the plug-in folder, where no plug-in is loaded from, until the licence is accepted.
            this.heldPath = this.InstallPath.TrimEnd('\\', '/') + ".unaccepted";
            // The "All" entry that the plug-in manager's filters show first: every source, and the installed plug-ins.
            this.allSource = new CsaPackageSource(this.InstallPath, "All");
            this.Sources.Add(this.allSource);
            this.configuration.SourcesUpdated += (s, e) => this.SetSources();
            this.SetSources();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the package lists have been read again.</summary>
        public event EventHandler PackageListUpdated;

        /// <summary>Raised with the message of an action or a read that failed.</summary>
        public event EventHandler<EventArgs<string>> ErrorEncountered;

        /// <summary>Raised with a message when installed plug-ins changed and take effect on a restart.</summary>
        public event EventHandler<EventArgs<string>> RestartRequired;

        /// <summary>Raised with the licences of newly installed packages that the user has not accepted yet.</summary>
        public event EventHandler<EventArgs<List<IPackageLicense>>> UpdatedLicenses;

        /// <summary>Raised by a package source (the sender) whose reading starts or ends.</summary>
        public event EventHandler ReaderStatusChanged;

        /// <summary>Gets the folder that plug-ins are installed in.</summary>
        public string InstallPath { get; }

        /// <summary>Gets the enabled package sources, after the "All" entry that stands for all of them.</summary>
        public ObservableCollection<CsaPackageSource> Sources { get; } = new ObservableCollection<CsaPackageSource>();

        public bool AllowPreRelease { get => this.allowPreRelease; set => this.Set(ref this.allowPreRelease, value, nameof(this.AllowPreRelease)); }

        public bool ShowObsolete { get => this.showObsolete; set => this.Set(ref this.showObsolete, value, nameof(this.ShowObsolete)); }

        public bool ShowBoards { get => this.showBoards; set => this.Set(ref this.showBoards, value, nameof(this.ShowBoards)); }

        public bool ShowChips { get => this.showChips; set => this.Set(ref this.showChips, value, nameof(this.ShowChips)); }

        public bool ShowSupport { get => this.showSupport; set => this.Set(ref this.showSupport, value, nameof(this.ShowSupport)); }

        public bool ShowHardware { get => this.showHardware; set => this.Set(ref this.showHardware, value, nameof(this.ShowHardware)); }

        public bool AreUpdatesAvailable { get => this.areUpdatesAvailable; private set => this.Set(ref this.areUpdatesAvailable, value, nameof(this.AreUpdatesAvailable)); }

        public bool IsBusy { get => this.isBusy; private set => this.Set(ref this.isBusy, value, nameof(this.IsBusy)); }

        public bool IsDownloading { get => this.isDownloading; private set => this.Set(ref this.isDownloading, value, nameof(this.IsDownloading)); }

        public bool IsRestartRequired { get => this.isRestartRequired; private set => this.Set(ref this.isRestartRequired, value, nameof(this.IsRestartRequired)); }

        public string DownloadStatus { get => this.downloadStatus; private set => this.Set(ref this.downloadStatus, value, nameof(this.DownloadStatus)); }

        /// <summary>
        /// Reads the installed plug-ins and the packages of every enabled source again.
        /// </summary>
        public async Task Refresh(object state)
        {
            await this.busy.WaitAsync().ConfigureAwait(false);
            this.IsBusy = true;
            try
            {
                await this.installedReader.ReadRepositoryAsync().ConfigureAwait(false);
                foreach (var reader in this.readers.Values.Where(r => r.Source.IsEnabled).ToList())
                {
                    await this.ReadAsync(reader).ConfigureAwait(false);
                }

                this.AreUpdatesAvailable = this.GetPackages(PackageState.Updates, null, null, null).Any();
            }
            catch (Exception ex)
            {
                if (ex.RequiresThrow())
                {
                    throw;
                }

                TraceLogger.WriteLine("PackageProvider could not read the packages: {0}", ex);
                new EventArgs<string>(ex.Message).Raise(this, ref this.ErrorEncountered);
            }
            finally
            {
                this.IsBusy = false;
                this.busy.Release();
            }

            this.PackageListUpdated?.Invoke(this, EventArgs.Empty);

            // Packages that an earlier run held, whose licence was not answered, are asked about again.
            var project = new CsaFolderNugetProject(this.heldPath);
            var held = project.GetInstalledPackages().Where(p => p.LicenseUrl != null && !this.heldPackages.ContainsKey(p.Identity.Id)).ToList();
            held.ForEach(p => this.heldPackages[p.Identity.Id] = ((CsaPackagePathResolver)project.PackagePathResolver).GetInstalledPath(p.PackageIdentity));
            if (held.Any())
            {
                new EventArgs<List<IPackageLicense>>(held.Select(p => (IPackageLicense)new PackageLicense(p, this.heldPackages[p.Identity.Id])).ToList()).Raise(this, ref this.UpdatedLicenses);
            }
        }

        /// <summary>Cancels the reads under way.</summary>
        public void Cancel()
        {
            this.installedReader.Cancel();
            this.readers.Values.ToList().ForEach(r => r.Cancel());
        }

        /// <summary>
        /// Tells whether the source with the given address and name is being read.
        /// </summary>
        public bool TryGetReaderStatus(Uri sourceUri, string name, out bool isReading)
        {
            var reader = this.readers.Values.FirstOrDefault(r => Equals(r.Source.SourceUri, sourceUri) && r.Source.Name.EqualsOrdinal(name, true));
            isReading = reader?.IsReading ?? false;
            return reader != null;
        }

        /// <summary>
        /// Returns the packages of one list: the installed plug-ins, the packages a source offers that are
        /// not installed, or the installed plug-ins that have updates (Any: installed and available).
        /// </summary>
        /// <param name="state">The list.</param>
        /// <param name="filters">Kinds of plug-in shown ("Board", "Chip", "Support", "Hardware"); null for all.</param>
        /// <param name="source">The source offering packages; null or the "All" entry for all sources.</param>
        /// <param name="searchTerm">Text that the id or title contains; null or empty for all.</param>
        public IEnumerable<PluginPackage> GetPackages(PackageState state, IEnumerable<string> filters, CsaPackageSource source, string searchTerm)
        {
            var offered = this.readers.Values.Where(r => r.Source.IsEnabled && (source == null || source == this.allSource || r.Source.Equals(source)))
                .SelectMany(r => r.Packages)
                .Where(p => this.AllowPreRelease || !p.Identity.Version.IsPrerelease)
                .Select(p => new Package(p))
                .Where(p => this.ShowObsolete || !p.PackageTags.HasObsoleteTag)
                .ToList();
            var installed = this.installedReader.InstalledPackages;
            var installedInfos = installed.Select(i => (IPackageInfo)i.Value).ToList();

            var result = new List<PluginPackage>();
            if (state != PackageState.Available)
            {
                foreach (var entry in installed)
                {
                    var current = NuGetVersion.Parse(entry.Value.SemanticPackageVersion);
                    var updates = offered.Where(p => p.PackageId.EqualsIgnoreCase(entry.Value.PackageId) && p.WrappedPackage.Identity.Version > current)
                        .OrderByDescending(p => p.WrappedPackage.Identity.Version)
                        .Take(1);
                    result.Add(new PluginPackage(entry.Key, entry.Value, installedInfos, updates));
                }

                if (state == PackageState.Updates || state == PackageState.Updateable)
                {
                    result = result.Where(p => p.State == PackageState.Updateable).ToList();
                }
            }

            if (state == PackageState.Available || state == PackageState.Any)
            {
                result.AddRange(offered.Where(p => !installedInfos.Any(i => i.PackageId.EqualsIgnoreCase(p.PackageId)))
                    .GroupBy(p => p.PackageId, StringComparer.OrdinalIgnoreCase)
                    .Select(g => new PluginPackage(g.OrderByDescending(p => p.WrappedPackage.Identity.Version).First())));
            }

            var kinds = filters?.ToList();
            return result.Where(p => kinds == null || kinds.Any(k => p.PackageInfo.PackageId.StartsWithOrdinal(k + ".", true)))
                .Where(p => string.IsNullOrEmpty(searchTerm) || p.PackageInfo.PackageId.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0
                    || (p.PackageInfo.PackageTitle ?? string.Empty).IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(p => p.PackageInfo.PackageId)
                .ToList();
        }

        /// <summary>
        /// Installs, updates or removes the packages, then reads the lists again. A package whose licence the user
        /// has not accepted is held outside the plug-in folder and reported through <see cref="UpdatedLicenses"/>;
        /// it is installed only when <see cref="AcceptLicense"/> accepts its licence.
        /// </summary>
        public void PerformAction(PackageProviderAction action, IEnumerable<PluginPackage> packages)
        {
            Task.Run(() => this.PerformActionAsync(action, packages.ToList())).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Records the user's answer to a licence: an accepted one is stored and its held package moves into the
        /// plug-in folder; the held package of a refused one is removed.
        /// </summary>
        public void AcceptLicense(IPackageLicense license, bool accepted)
        {
            license.AssertNotNull(nameof(license));
            if (!this.heldPackages.TryGetValue(license.Id, out string held))
            {
                return;
            }

            this.heldPackages.Remove(license.Id);
            if (accepted)
            {
                this.licenseManager.AddLicense(license);
                Directory.Move(held, Path.Combine(this.InstallPath, Path.GetFileName(held)));
            }
            else
            {
                Directory.Delete(held, true);
            }

            Task.Run(() => this.Refresh(null)).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.installedReader.Dispose();
                this.readers.Values.ToList().ForEach(r => r.Dispose());
                this.busy.Dispose();
            }
        }

        private async Task PerformActionAsync(PackageProviderAction action, IList<PluginPackage> packages)
        {
            await this.busy.WaitAsync().ConfigureAwait(false);
            this.IsBusy = true;
            var project = new CsaFolderNugetProject(this.InstallPath);
            var context = new CsaNugetProjectContext(NullLogger.Instance);
            var licenses = new List<IPackageLicense>();
            try
            {
                if (action == PackageProviderAction.Uninstall || action == PackageProviderAction.UninstallAll || action == PackageProviderAction.UninstallAndReplace)
                {
                    foreach (var package in packages.Where(p => p.Plugin != null))
                    {
                        var installed = project.GetInstalledPackagesById(package.PackageInfo.PackageId).ToList();
                        foreach (var p in installed)
                        {
                            await project.UninstallPackageAsync(p.PackageIdentity, context, CancellationToken.None).ConfigureAwait(false);
                        }

                        this.installedReader.Remove(package.Plugin);
                    }
                }

                if (action == PackageProviderAction.Install || action == PackageProviderAction.Update || action == PackageProviderAction.UninstallAndReplace)
                {
                    this.IsDownloading = true;
                    var sources = this.readers.Values.Where(r => r.Source.IsEnabled).Select(r => r.Repository).ToList();
                    var manager = new NuGetPackageManager(new SourceRepositoryProvider(new PackageSourceProvider(NullSettings.Instance, this.readers.Keys), Repository.Provider.GetCoreV3()), NullSettings.Instance, this.InstallPath);
                    manager.PackagesFolderSourceRepository = new SourceRepository(new CsaPackageSource(this.InstallPath, "Installed Plug-ins"), Repository.Provider.GetCoreV3().Append(new Lazy<INuGetResourceProvider>(() => new FindLocalPackagesResourceCsaProvider())));
                    var resolution = new ResolutionContext(DependencyBehavior.Highest, this.AllowPreRelease, false, VersionConstraints.None);

                    // An installed plug-in is updated to its newest update; an offered package is installed as it is;
                    // a removed plug-in is replaced by the newest offered version of the plug-in its tags name.
                    var identities = (action == PackageProviderAction.UninstallAndReplace
                            ? packages.Select(p => p.PackageInfo.PackageTags.ReplacementPluginId)
                                .Where(id => !string.IsNullOrEmpty(id))
                                .Select(id => this.GetPackages(PackageState.Any, null, null, null).Select(p => p.PackageInfo).OfType<Package>().FirstOrDefault(p => p.PackageId.EqualsIgnoreCase(id)))
                            : packages.Select(p => (p.Updates.LastOrDefault() ?? p.PackageInfo) as Package))
                        .Where(p => p != null)
                        .Select(p => p.WrappedPackage.Identity)
                        .ToList();
                    var actions = new HashSet<NuGetProjectAction>(new NuGetProjectActionComparer());
                    foreach (var identity in identities)
                    {
                        this.DownloadStatus = $"Downloading {identity}";
                        (await manager.PreviewInstallPackageAsync(project, identity, resolution, context, sources, Enumerable.Empty<SourceRepository>(), CancellationToken.None).ConfigureAwait(false))
                            .ForEach(a => actions.Add(a));
                    }

                    await manager.ExecuteNuGetProjectActionsAsync(project, actions, context, resolution.SourceCacheContext, CancellationToken.None).ConfigureAwait(false);
                    // Replaced versions leave the installed list; the next read adds the new ones.
                    actions.Where(a => a.NuGetProjectActionType == NuGetProjectActionType.Uninstall).ForEach(a => this.installedReader.Remove(a.PackageIdentity.Id));

                    foreach (var installed in actions.Where(a => a.NuGetProjectActionType == NuGetProjectActionType.Install))
                    {
                        var package = project.GetInstalledPackagesById(installed.PackageIdentity.Id).FirstOrDefault(p => p.PackageIdentity.Equals(installed.PackageIdentity));
                        string path = package == null ? null : ((CsaPackagePathResolver)project.PackagePathResolver).GetInstalledPath(package.PackageIdentity);
                        if (package?.LicenseUrl != null && path != null)
                        {
                            var license = new PackageLicense(package, path);
                            if (!this.licenseManager.CheckLicense(license))
                            {
                                string held = Path.Combine(this.heldPath, Path.GetFileName(path));
                                if (Directory.Exists(held))
                                {
                                    Directory.Delete(held, true);
                                }

                                Directory.CreateDirectory(Path.GetDirectoryName(held));
                                Directory.Move(path, held);
                                this.installedReader.Remove(package.Identity.Id);
                                this.heldPackages[package.Identity.Id] = held;
                                licenses.Add(new PackageLicense(package, held));
                            }
                        }
                    }
                }

                this.IsRestartRequired = true;
                new EventArgs<string>("The plug-in changes take effect when the application is restarted.").Raise(this, ref this.RestartRequired);
            }
            catch (Exception ex)
            {
                if (ex.RequiresThrow())
                {
                    throw;
                }

                TraceLogger.WriteLine("PackageProvider could not {0} the packages: {1}", action, ex);
                new EventArgs<string>(ex.Message).Raise(this, ref this.ErrorEncountered);
            }
            finally
            {
                this.IsDownloading = false;
                this.DownloadStatus = string.Empty;
                this.IsBusy = false;
                this.busy.Release();
            }

            await this.Refresh(null).ConfigureAwait(false);
            if (licenses.Any())
            {
                new EventArgs<List<IPackageLicense>>(licenses).Raise(this, ref this.UpdatedLicenses);
            }
        }

        private async Task ReadAsync(FeedPackageSourceReader reader)
        {
            this.ReaderStatusChanged?.Invoke(reader.Source, EventArgs.Empty);
            try
            {
                await reader.ReadRepositoryAsync().ConfigureAwait(false);
            }
            finally
            {
                this.ReaderStatusChanged?.Invoke(reader.Source, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the enabled sources of the configuration: the main repository, then the custom, zipped and
        /// authenticated ones.
        /// </summary>
        private void SetSources()
        {
            var sources = new[] { this.configuration.MainSource }
                .Concat(this.configuration.AdditionalSources)
                .Concat(this.configuration.ZipSources)
                .Concat(this.configuration.AuthenticatedSources)
                .Where(s => s != null && s.IsEnabled && !string.IsNullOrEmpty(s.Source))
                .ToList();

            this.readers.Keys.Where(s => !sources.Contains(s)).ToList().ForEach(s =>
            {
                this.readers[s].Dispose();
                this.readers.Remove(s);
                this.Sources.Remove(s);
            });
            sources.Where(s => !this.readers.ContainsKey(s)).ToList().ForEach(s =>
            {
                this.readers.Add(s, new FeedPackageSourceReader(s, true));
                this.Sources.Add(s);
            });
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
