/*
 * Backs the plugin management pane. The selected mode (Installed, Online and Updates are handled)
 * picks which PluginManager listing fills PluginList. The selection pushed in from the view
 * decides which install, uninstall or update button is visible and enabled. Changing the mode or
 * running a command calls Refresh, which queues a rebuild of the one shared list onto the UI
 * synchronization context. PerformSearch lazily lists packages, and ReviseForDisplay adjusts or
 * drops each one, merging nuspec data from the install cache through UpdateAdditionalAttributes.
 * Commands that change packages set PluginManager.PluginsAltered once their refresh has been
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DortaTor.Csa.App.Wpf.ManagePlugins.Enumerations;
using DortaTor.Csa.App.Wpf.ManagePlugins.Models;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels
{
    public sealed class ManagePluginsDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so one lock is shared by every instance; it is held only while each refresh task
        /// posts its work, not while the list is rebuilt on the UI thread.
        /// </summary>
        private readonly static object TheLock = new object();
        private readonly Command installCommand;
        private readonly Command uninstallCommand;
        private readonly Command uninstallAllCommand;
        private readonly Command updateCommand;
        private readonly Command updateAllCommand;
        private PluginItemMode selectedPluginItemMode;
        private PluginItemDetail selectedPluginItem;
        /// <summary>
        /// Null until the view first reports a selection; InitializeVisibilityOfButtons treats null
        /// the same as an empty selection.
        /// </summary>
        private PluginItemDetails selectedPluginItems;
        private bool arePluginItemsSelected;
        private bool arePluginItemsAvailable;
        private bool onlineVisible;
        private bool installVisible;
        private bool updateVisible;
        private bool onlineEnabled;
        private bool installEnabled;
        private bool updateEnabled;
        private string searchFilter = string.Empty;
        /// <summary>
        /// One instance is kept for the life of the view model: Refresh clears and refills it in
        /// place, and only the catch in the SelectedPluginItemMode setter swaps in a new one.
        /// </summary>
        private PluginItemDetails pluginList = new PluginItemDetails();

        public ManagePluginsDetailViewModel()
        {
            new PluginManager();
            // Each command is given the flag that gates it and the method it runs. Install is
            // gated by OnlineEnabled and uninstall by InstallEnabled because those flags belong to
            // the Online and Installed panes; the two "all" commands need only a non-empty list,
            // not a selection.
            this.installCommand = new Command(this, o => this.OnlineEnabled, o => this.ExecuteInstallCommand());
            this.uninstallCommand = new Command(this, o => this.InstallEnabled, o => this.ExecuteUninstallCommand());
            this.uninstallAllCommand = new Command(this, o => this.ArePluginItemsAvailable, o => this.ExecuteUninstallAllCommand());
            this.updateCommand = new Command(this, o => this.UpdateEnabled, o => this.ExecuteUpdateCommand());
            this.updateAllCommand = new Command(this, o => this.ArePluginItemsAvailable, o => this.ExecuteUpdateAllCommand());
        }
        #region Button Configuration

        public bool OnlineVisible
        {
            get
            {
                return onlineVisible;
            }
            set
            {
                onlineVisible = value;
                OnPropertyChanged("OnlineVisible");
            }
        }

        public bool InstallVisible
        {
            get { return installVisible; }
            set
            {
                installVisible = value;
                OnPropertyChanged("InstallVisible");
            }
        }
        public bool UpdateVisible
        {
            get { return updateVisible; }
            set
            {
                updateVisible = value;
                OnPropertyChanged("UpdateVisible");
            }
        }

        public bool OnlineEnabled
        {
            get { return onlineEnabled; }
            set
            {
                onlineEnabled = value;
                OnPropertyChanged("OnlineEnabled");
            }
        }

        public bool InstallEnabled
        {
            get { return installEnabled; }
            set
            {
                installEnabled = value;
                OnPropertyChanged("InstallEnabled");
            }
        }
        public bool UpdateEnabled
        {
            get { return updateEnabled; }
            set
            {
                updateEnabled = value;
                OnPropertyChanged("UpdateEnabled");
            }
        }

        public ICommand InstallCommand
        {
            get { return installCommand; }
        }

        public ICommand UninstallCommand
        {
            get { return uninstallCommand; }
        }

        public ICommand UninstallAllCommand
        {
            get { return uninstallAllCommand; }
        }

        public ICommand UpdateCommand
        {
            get { return updateCommand; }
        }

        public ICommand UpdateAllCommand
        {
            get { return updateAllCommand; }
        }

        #endregion

        #region Search Attributes

        public string SearchTip
        {
            get
            {
                // Example: mode Online gives the name "Online", so the tip reads "Search Online"
                // and SearchPrompt reads "search online"; an undefined mode value gives a null
                // name and just "Search ".
                string label = Enum.GetName(typeof(PluginItemMode), SelectedPluginItemMode);
                string lefStr = "Search ";
                return lefStr + label;
            }
        }

        public string SearchPrompt
        {
            get
            {
                return this.SearchTip.ToLower(CultureInfo.CurrentCulture);
            }
        }

        public string SearchFilter
        {
            get
            {
                return this.searchFilter;
            }
            set
            {
                this.searchFilter = value;
                this.OnPropertyChanged("SearchFilter");
            }
        }

        #endregion

        #region Attributes

        public PluginItemMode SelectedPluginItemMode
        {
            get
            {
                return this.selectedPluginItemMode;
            }
            set
            {
                // The field is set first so that SearchTip, read below, already names the new
                // mode.
                this.selectedPluginItemMode = value;
                try
                {
                    // The filter is reused only when it is non-blank and differs, ignoring case,
                    // from the new mode's tip; otherwise the fixed text "Board" is searched.
                    // Example: with mode Installed, a filter of "" or "search installed" gives
                    // "Board", while a filter of "log" gives "log".
                    this.Refresh(this.selectedPluginItemMode, ((String.Compare(this.SearchFilter, this.SearchTip, StringComparison.CurrentCultureIgnoreCase)) != 0 && (String.IsNullOrWhiteSpace(this.SearchFilter) == false)) ? this.SearchFilter : "Board");
                }
                catch
                {
                    // Refresh only queues its work and returns, so this catch sees only failures
                    // raised while starting it; errors during the rebuild itself are handled
                    // inside Refresh.
                    this.PluginList = new PluginItemDetails();
                }
                finally
                {
                    // Runs whether or not the refresh started, so the buttons always match the new
                    // mode.
                    this.InitializeVisibilityOfButtons();
                }
            }
        }

        public bool ArePluginItemsAvailable
        {
            get
            {
                return this.arePluginItemsAvailable;
            }
            set
            {
                this.arePluginItemsAvailable = value;
                this.OnPropertyChanged("ArePluginItemsAvailable");    
            }
        }

        public bool ArePluginItemsSelected
        {
            get
            {
                return this.arePluginItemsSelected;
            }
            set
            {
                this.arePluginItemsSelected = value;
                this.OnPropertyChanged("ArePluginItemsSelected");
            }
        }

        public PluginItemDetail SelectedPluginItem
        {
            get
            {
                return this.selectedPluginItem;
            }
            set
            {
                this.selectedPluginItem = value;
                this.OnPropertyChanged("SelectedPluginItem");
            }
        }

        public PluginItemDetails SelectedPluginItems
        {
            get
            {
                return this.selectedPluginItems;
            }
            set
            {
                this.selectedPluginItems = value;
                this.OnPropertyChanged("SelectedPluginItems");
                // Each new selection from the view recomputes which buttons are visible and
                // enabled.
                this.InitializeVisibilityOfButtons();
            }
        }

        public PluginItemDetails PluginList
        {
            get
            {
                return this.pluginList;
            }
            set
            {
                this.pluginList = value;
                this.OnPropertyChanged("PluginList");
            }
        }

        #endregion

        #region Commands

        public void ExecuteUninstallCommand()
        {
            try
            {
                var pluginManager = new PluginManager();
                // The command is enabled only with a non-empty selection. Packages are removed in
                // selection order; if one fails, later ones are skipped, no refresh is requested
                // and PluginsAltered stays unchanged.
                foreach (PluginItemDetail plugin in this.SelectedPluginItems)
                {
                    pluginManager.RemoveInstalledPackage(plugin.PackageName);
                }
                // Reloads the Installed list, the only mode in which this command can be enabled.
                this.Refresh(PluginItemMode.Installed);
                // Reached only after every removal succeeded and the refresh was queued.
                PluginManager.PluginsAltered = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to uninstall package(s). Error=" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void ExecuteUninstallAllCommand()
        {
            try
            {
                var pluginManager = new PluginManager();
                pluginManager.RemoveInstalledPackages();
                this.Refresh(PluginItemMode.Installed);
                PluginManager.PluginsAltered = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to uninstall all packages. Error=" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void ExecuteInstallCommand()
        {
            try
            {
                var pluginManager = new PluginManager();
                foreach (PluginItemDetail plugin in this.SelectedPluginItems)
                {
                    pluginManager.InstallPackage(plugin.PackageName);
                }
                // Reloads whichever mode is current, because this method serves both the Online
                // pane's install and, through ExecuteUpdateCommand, the Updates pane's update.
                this.Refresh(this.SelectedPluginItemMode);
                PluginManager.PluginsAltered = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to install / update package(s). Error=" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void ExecuteUpdateCommand()
        {
            // An update is an install of the selected package names; only the gate differs
            // (UpdateEnabled), the work is the same.
            this.ExecuteInstallCommand();
        }

        /// <summary>
        /// Installs every listed update, whether selected or not; the command is enabled whenever
        /// the list is non-empty.
        /// </summary>
        public void ExecuteUpdateAllCommand()
        {
            try
            {
                var pluginManager = new PluginManager();
                // Iterates the list as it is currently shown, so only items that passed Refresh's
                // filters are installed.
                foreach (PluginItemDetail plugin in this.PluginList)
                {
                    pluginManager.InstallPackage(plugin.PackageName);
                }
                this.Refresh(PluginItemMode.Updates);
                PluginManager.PluginsAltered = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to update all package(s). Error=" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region List

        public void Refresh(PluginItemMode pluginItemType, string searchTxt = "")
        {
            // Captured on the calling thread, normally the UI thread, so the rebuild can be posted
            // back to it; the task itself does nothing but post.
            var synchUi = System.Threading.SynchronizationContext.Current;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The lock serializes only the Post calls from overlapping refreshes; the posted
                // rebuilds then run on the UI thread.
                lock (TheLock)
                {
	                synchUi.Post(done =>
	                {
                        // The previous override cursor is saved and put back after the rebuild,
                        // including after a failed search, since the catch below does not rethrow.
                        var prevCursor = Mouse.OverrideCursor;
                        Mouse.OverrideCursor = Cursors.Wait;
		                lock(this.pluginList)
		                {
			                // The same list instance is cleared and refilled rather than replaced,
			                // so anything bound to PluginList keeps the same object.
			                this.pluginList.Clear();
			                try
			                {
				                // PerformSearch is lazy, so the PluginManager listing and the
				                // nuspec reads happen here inside this try; a failure midway
				                // leaves the items added so far in the list.
				                foreach (PluginItemDetail plugin in PerformSearch(pluginItemType, searchTxt))
				                {
					                if(PluginManager.IsPluginVisible(plugin))
					                {
						                this.pluginList.Add(plugin);
					                }
				                }
			                }
			                catch (Exception ex)
			                {
                                TraceLogger.WriteLine("Unexpected exception encountered in 'Refresh'. Error=" + ex.Message);
                                MessageBox.Show("Failed to refresh the list. Error=" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			                }
			                // Drives the Uninstall All and Update All commands; for example, zero
			                // visible items disables both.
			                this.ArePluginItemsAvailable = (this.pluginList.Count > 0);
                            Mouse.OverrideCursor = prevCursor;
		                }
	                }, null);
                }
            });
        }

        /// <summary>
        /// Mutates the given item and returns it, or returns null to drop it. In Installed mode,
        /// Status is blanked unless a new version exists, then nuspec data is merged. In Online
        /// mode, a null Status becomes "". In Updates mode, items without a new version, or whose
        /// directory is missing, are dropped. A null from UpdateAdditionalAttributes also drops the
        /// item in Installed and Updates modes.
        /// </summary>
        private static PluginItemDetail ReviseForDisplay(PluginItemMode pluginItemType, PluginItemDetail item)
        {
            switch (pluginItemType)
            {
                case PluginItemMode.Installed:
                    if (item.IsNewVersionAvailable == false)
                    {
                        item.Status = "";
                    }
                    // In Installed mode, a DirectoryNotFoundException is not caught here, so it
                    // ends the whole refresh in Refresh's catch.
                    item = UpdateAdditionalAttributes(item);
                    break;
                case PluginItemMode.Online:
                    item.Status = item.Status ?? "";
                    break;
                case PluginItemMode.Updates:
                    if (item.IsNewVersionAvailable == false)
                    {
                        return null;
                    }
                    try
                    {
                        item = UpdateAdditionalAttributes(item);
                    }
                    catch (DirectoryNotFoundException)
                    {
                        return null;
                    }
                    break;
                default:
                    break;
            }
            return item;
        }

        private static PluginItemDetail UpdateAdditionalAttributes(PluginItemDetail item)
        {
            // Reads the package's nuspec from the install cache; when none is found, the item is
            // dropped by returning null.
            var package = NugetPackagePluginFactory.GetNugetPackageFromNuspecFile(PluginManager.PluginInstallCache, item.PackageName);
            if (package == null)
            {
                return (null);
            }
            item.Title = package.metadata.title;
            var dependenciesList = new Dictionary<string,string>();
            // The existing list is split on commas and each name is trimmed, so a value like
            // "A, B" gives the keys "A" and "B".
            foreach (var d in item.Dependencies.Split(",".ToCharArray()))
            {
                // Add throws ArgumentException on a repeated name, so "A, A" fails here;
                // Dependencies must also be non-null. An empty string splits into one empty key,
                // which the rebuild below absorbs.
                dependenciesList.Add(d.Trim(), d.Trim());
            }
            if (package.metadata.dependencies != null && package.metadata.dependencies.Items != null)
            {
                for (int i = 0; i < package.metadata.dependencies.Items.Length; i++)
                {
                    // Each nuspec dependency id is added only if the existing list does not
                    // already name it, so "A, B" with ids B and C ends with A, B and C once each.
                    var k =((package.metadata.dependencies.Items[i] as DortaTor.Csa.Plugins.Nuspec.dependency).id);
                    var v= k;
                    string t;
                    if (!dependenciesList.TryGetValue(k, out t))
                    {
                        dependenciesList.Add(k, v);
                    }
                }
            }
            // The string is rebuilt from the merged values with ", " between them. An empty
            // Dependencies gives an empty first key that appends nothing, and the next name is
            // still written without a separator, so "" plus id C gives "C".
            item.Dependencies = String.Empty;
            foreach (var s in dependenciesList.Values)
            {
                item.Dependencies += String.IsNullOrEmpty(item.Dependencies) ? s : ", " + s;
            }
            item.Tags = package.metadata.tags;
            return (item);
        }

        private IEnumerable<PluginItemDetail> PerformSearch(PluginItemMode pluginItemType, string searchTxt)
        {
            // Iterator, so nothing is listed until the caller enumerates it. Installed and Updates
            // both list installed packages, differing only in the second argument, and
            // ReviseForDisplay then narrows Updates to items with a new version.
            IEnumerable<PluginItemDetail> searchList = null;
            switch (pluginItemType)
            {
                case PluginItemMode.Installed:
                    searchList = new PluginManager().ListPackagesInstalled(searchTxt, false);
                    break;
                case PluginItemMode.Online:
                    searchList = new PluginManager().ListPackagesInRepository(searchTxt);
                    break;
                case PluginItemMode.Updates:
                    searchList = new PluginManager().ListPackagesInstalled(searchTxt, true);
                    break;
            }

            foreach (var item in searchList)
            {
                PluginItemDetail revisedItem = ReviseForDisplay(pluginItemType, item);
                if (revisedItem != null)
                {
                    yield return (revisedItem);
                }
            }
        }
        #endregion
        #region Misc
        private void InitializeVisibilityOfButtons()
        {
            var pluginType = this.SelectedPluginItemMode;
            // A null or empty selection counts as no selection. Each button is visible only in its
            // own mode and enabled only when visible with at least one item selected; for example,
            // Updates mode with two selected items enables only Update.
            this.ArePluginItemsSelected = (this.SelectedPluginItems != null) && (this.SelectedPluginItems.Count > 0);
            this.OnlineVisible = (pluginType == PluginItemMode.Online);
            this.InstallVisible = (pluginType == PluginItemMode.Installed);
            this.UpdateVisible = (pluginType == PluginItemMode.Updates);
            this.OnlineEnabled = this.OnlineVisible && this.ArePluginItemsSelected;
            this.InstallEnabled = this.InstallVisible && this.ArePluginItemsSelected;
            this.UpdateEnabled = this.UpdateVisible && this.ArePluginItemsSelected;
        }

        #endregion
    }
}
