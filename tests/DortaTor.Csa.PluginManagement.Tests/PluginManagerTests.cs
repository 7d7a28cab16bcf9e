/*
 * Drives the plug-in manager's view models over a real package provider. Each test packs .nupkg
 * files into its own folder feed and installs some of them straight through the provider. Only
 * then does it build PluginManagementViewModel or PluginUpdateNotificationViewModel and check what
 * they list, ask and report. The constructor registers the feed as the one enabled source before
 * creating the provider. The static constructor points ALLUSERSPROFILE at a temporary root, so the
 * install and cache folders lie under it. AnsweringMessageBox replaces the dialogs, and Dispose
 * empties the install and cache folders between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Factories;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PluginManagement;
using DortaTor.Csa.PluginManagement.Commands;
using DortaTor.Csa.PluginManagement.ViewModels;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI.Commands;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using Xunit;
using NugetPackagePluginFactory = DortaTor.Csa.PackageManagement.Plugins.NugetPackagePluginFactory;
using NugetPluginFolderInfoFactory = DortaTor.Csa.PackageManagement.Plugins.NugetPluginFolderInfoFactory;
using PackageProviderConfiguration = DortaTor.Csa.PackageManagement.Package.PackageProviderConfiguration;
using PackageState = DortaTor.Csa.PackageManagement.Package.PackageState;

namespace DortaTor.Csa.PluginManagement.Tests
{
    /// <summary>Stands in for the program's extension point manager (part 086): it loads no extensions.</summary>
    internal sealed class NoExtensionPointManager : ExtensionPointManager
    {
        /// <summary>
        /// No extensions are looked for, so the repository loads plug-ins from just their packages.
        /// </summary>
        protected override IEnumerable<Extension> DoLoadExtensions(IPlugin plugin) => Enumerable.Empty<Extension>();

        /// <summary>
        /// Returning true lets removal go ahead with nothing to unload.
        /// </summary>
        protected override bool DoUnloadExtensions(IPlugin plugin) => true;
    }

    /// <summary>The container's factory; the settings dialog is not opened here.</summary>
    internal sealed class NoFactory : IGenericFactory
    {
        /// <summary>
        /// Any request for a service throws, so a path that reaches the factory fails the test.
        /// </summary>
        public TService Create<TService>() => throw new NotSupportedException();

        public TService GetById<TService>(string id) => throw new NotSupportedException();

        /// <summary>
        /// Nothing is ever created, so there is nothing to release.
        /// </summary>
        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>Answers every message box with the given result and keeps the texts shown.</summary>
    internal sealed class AnsweringMessageBox : IMessageBoxService
    {
        /// <summary>
        /// Set before the action that shows a message. Until then, every box returns the enum's
        /// default value.
        /// </summary>
        public MessageBoxResult Answer { get; set; }

        public List<string> Shown { get; } = new List<string>();

        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            // The text is recorded before the answer is returned, so a test can count and search
            // what was asked.
            this.Shown.Add(parameters.Text);
            return this.Answer;
        }
    }

    /// <summary>
    /// The plug-in manager as the program joins it: its view models over 048's package provider, reading a
    /// folder feed whose packages the tests write with NuGet.Packaging and installing into the program's
    /// plug-in folder (under a temporary root). WPF does not run here, so the provider's actions are taken
    /// before the view models subscribe to it.
    /// </summary>
    public sealed class PluginManagerTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "plugmgmt-" + Guid.NewGuid().ToString("N"));
        private readonly string feed = Directory.CreateDirectory(Path.Combine(Root, "feed-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly PackageLicenseManager licenses = new PackageLicenseManager(new RegistryPackageLicenseStore());
        private readonly PackageProviderConfiguration configuration = new PackageProviderConfiguration();
        /// <summary>
        /// The same instance goes to each view model, so a test can preset its answer and read what
        /// was shown.
        /// </summary>
        private readonly AnsweringMessageBox messageBox = new AnsweringMessageBox();
        private readonly PackageProvider provider;

        static PluginManagerTests()
        {
            // The plug-in folders lie under %ALLUSERSPROFILE% (the GlobalRoot setting's default).
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Root);
        }

        public PluginManagerTests()
        {
            // The row's Name is "Local Feed", which the source filter assertion looks for.
            var row = new ConfigurationSetting("CustomPluginSource");
            row.AddItem(new ConfigurationSetting("Name", "Local Feed"));
            row.AddItem(new ConfigurationSetting("Source", this.feed));
            row.AddItem(new ConfigurationSetting("Enabled", bool.TrueString));
            this.configuration.Settings.Items.GetSetting("Custom Plug-in Sources").AddItem(row);
            this.configuration.PrepareForSave();
            this.configuration.CompleteSave();
            // The main repository is a feed on the internet: the tests use their own source alone.
            this.configuration.MainSource.IsEnabled = false;

            // One cache object is shared by the plug-in factory, the repository and the provider.
            var cache = new PluginXmlCache();
            var repository = new PluginRepository(new NugetPackagePluginFactory(cache), new NugetPluginFolderInfoFactory(), new NoExtensionPointManager(), cache);
            this.provider = new PackageProvider(this.configuration, repository, this.licenses, cache);
        }

        public void Dispose()
        {
            this.provider.Dispose();
            this.licenses.Dispose();
            Directory.Delete(this.feed, true);
            // Both the installed plug-in folders and the folders staged in the cache path are
            // deleted.
            foreach (var folder in Directory.GetDirectories(PluginPaths.PluginInstallPath).Concat(Directory.GetDirectories(PluginPaths.PluginCachePath)))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Unlike the provider tests' packer, these packages hold only the manifest, with no
        /// assembly, tags or licence.
        /// </summary>
        private void Pack(string id, string version, string dependency = null)
        {
            var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse(version), Description = id };
            builder.Authors.Add("tests");
            if (dependency != null)
            {
                builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.AnyFramework, new[] { new PackageDependency(dependency, VersionRange.Parse("1.0.0")) }));
            }

            var manifest = Path.Combine(this.feed, id + ".extensions.xml");
            File.WriteAllText(manifest, "<Extensions />");
            builder.Files.Add(new PhysicalPackageFile { SourcePath = manifest, TargetPath = "content/" + id + ".extensions.xml" });
            using (var stream = File.Create(Path.Combine(this.feed, id + "." + version + ".nupkg")))
            {
                builder.Save(stream);
            }
        }

        private void Install(string id)
        {
            // Refreshing first puts a package just packed among the Available ones. Only packages
            // with exactly this id are installed.
            this.provider.Refresh(null).Wait();
            this.provider.PerformAction(PackageProviderAction.Install, this.provider.GetPackages(PackageState.Available, null, null, null).Where(p => p.PackageInfo.PackageId == id));
        }

        private PluginManagementViewModel CreateViewModel()
        {
            // The view model is built over a provider that has already been refreshed and acted
            // on.
            this.provider.Refresh(null).Wait();
            // The settings command gets factories that throw and a null second argument; no test
            // executes it.
            var settings = new EditSettingsCommand(new ConfigurationSettingsManager(new NoFactory(), null), new NoFactory());
            return new PluginManagementViewModel(this.provider, settings, this.messageBox, null, new UserPreferencesConfiguration());
        }

        /// <summary>
        /// The ids keep CurrentPackages' order, so comparing arrays also checks the order.
        /// </summary>
        private static string[] Ids(PluginManagementViewModel viewModel) => viewModel.CurrentPackages.Select(p => p.PackageInfo.PackageId).ToArray();

        [Fact]
        public void ManagerListsInstalledAvailableAndUpdatedPackagesOfTheFeedByKindAndSearch()
        {
            this.Pack("Board.Alpha", "1.0.0");
            this.Pack("Chip.Beta", "1.0.0");
            this.Pack("Board.Gamma", "1.0.0");
            // Board.Gamma 1.0.0 is installed before 1.1.0 is packed, so it is both installed and
            // updatable, while Alpha and Beta stay available.
            this.Install("Board.Gamma");
            this.Pack("Board.Gamma", "1.1.0");

            var viewModel = this.CreateViewModel();

            viewModel.ShowPackages(PackageState.Installed);
            Assert.Equal(new[] { "Board.Gamma" }, Ids(viewModel));
            viewModel.ShowPackages(PackageState.Available);
            // Board.Gamma is installed, so Available holds only the two others.
            Assert.Equal(new[] { "Board.Alpha", "Chip.Beta" }, Ids(viewModel));
            Assert.Equal("All", viewModel.SelectedPackageSourceFilter.SelectedSource.Name);
            Assert.Contains(viewModel.SelectedPackageSourceFilter.Sources, s => s.Name == "Local Feed");

            // Turning chip packages off leaves only Board.Alpha in the Available list.
            viewModel.ShowChipPackages = false;
            Assert.Equal(new[] { "Board.Alpha" }, Ids(viewModel));

            // The search is set before switching to updates. "gam" matches Board.Gamma, whose
            // single update is 1.1.0.
            viewModel.SearchText = "gam";
            viewModel.ShowPackages(PackageState.Update);
            var update = Assert.Single(viewModel.CurrentPackages);
            Assert.Equal("1.1.0", update.AvailableUpdates.Single().PackageInfo.SemanticPackageVersion);
        }

        [Fact]
        public void UninstallingAPackageOthersDependOnAsksFirstAndNoKeepsIt()
        {
            this.Pack("Chip.Base", "1.0.0");
            this.Pack("Board.Alpha", "1.0.0", "Chip.Base");
            this.Install("Board.Alpha");
            var viewModel = this.CreateViewModel();
            viewModel.ShowPackages(PackageState.Installed);
            // Chip.Base was installed as Board.Alpha's dependency, so uninstalling it makes the
            // view model ask first and name Board.Alpha.
            viewModel.SelectedPackages.Add(viewModel.CurrentPackages.Single(p => p.PackageInfo.PackageId == "Chip.Base"));
            // Answering No must leave Chip.Base installed.
            this.messageBox.Answer = MessageBoxResult.No;

            viewModel.UninstallSelectedCommand.Execute(null);

            Assert.Contains("Board.Alpha", Assert.Single(this.messageBox.Shown));
            Assert.True(Directory.Exists(Path.Combine(PluginPaths.PluginInstallPath, "Chip.Base.1.0.0")));
        }

        [Fact]
        public void UpdateNoticeTellsOfUpdatesAndOfTheRestartThatAppliesThem()
        {
            this.Pack("Board.Alpha", "1.0.0");
            this.Install("Board.Alpha");
            this.Pack("Board.Alpha", "1.1.0");
            // The refresh lets the provider know of 1.1.0 before the notice is built.
            this.provider.Refresh(null).Wait();

            var notice = new PluginUpdateNotificationViewModel(this.provider, new ManagePluginsCommand(null, null));

            Assert.True(notice.AreNotifications);
            // The status joins the update line and the restart line with CRLF. Both appear because
            // an update exists and a restart is pending.
            Assert.Equal("ACE plug-in updates are available.\r\nACE must be restarted to apply changes.", notice.Status);
        }

        [Fact]
        public void StartUpRemovesListedPluginsThenMovesStagedOnesIn()
        {
            // Board.Old is listed in remove.dat and has a staged 2.0.0 in the cache. Board.Older
            // is not listed and must survive.
            Directory.CreateDirectory(Path.Combine(PluginPaths.PluginInstallPath, "Board.Old.1.0.0"));
            Directory.CreateDirectory(Path.Combine(PluginPaths.PluginInstallPath, "Board.Older.1.0.0"));
            var staged = Directory.CreateDirectory(Path.Combine(PluginPaths.PluginCachePath, "Board.Old.2.0.0")).FullName;
            File.WriteAllText(Path.Combine(staged, "Board.Old.nuspec"), "<package />");
            File.WriteAllLines(Path.Combine(PluginPaths.PluginCachePath, "remove.dat"), new[] { "Board.Old" });

            // Static and driven only by the two folders. Installed folders of the ids in
            // remove.dat are removed, staged folders move into the install path, and remove.dat is
            // deleted.
            PluginUpdater.CommitPackages();

            // Names are sorted because GetDirectories guarantees no order. Board.Old.1.0.0 is
            // gone, 2.0.0 has moved in and Board.Older.1.0.0 remains.
            Assert.Equal(new[] { "Board.Old.2.0.0", "Board.Older.1.0.0" }, Directory.GetDirectories(PluginPaths.PluginInstallPath).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.True(File.Exists(Path.Combine(PluginPaths.PluginInstallPath, "Board.Old.2.0.0", "Board.Old.nuspec")));
            Assert.False(File.Exists(Path.Combine(PluginPaths.PluginCachePath, "remove.dat")));
        }
    }
}
