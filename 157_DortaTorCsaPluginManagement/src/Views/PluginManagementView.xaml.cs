/*
 * Tool tab hosting the plug-in manager, bound to a PluginManagementViewModel. On its first load it
 * expands the first package source filter if none is expanded. While the selected filter state is
 * Any or None it drops selections of packages that cannot be installed. Closing or disposing the
 * tab clears the search text through the view model's command, and hyperlinks open through a new
 * process.
 */
namespace DortaTor.Csa.PluginManagement.Views
{
    #region using...

    using DortaTor.Csa.PackageManagement.Package;
    using DortaTor.Csa.PackageManagement.Plugins;
    using DortaTor.Csa.PluginManagement.ViewModels;
    using DortaTor.Csa.UI.Management;

    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    #endregion using...

    /// <summary>
    ///     Interaction logic for PluginManagementView.xaml
    /// </summary>
    public partial class PluginManagementView : IToolView
    {
        #region Fields...

        public const string ViewIdentifier = "tool.pluginmanager";
        public const string ViewName = "Plug-in Manager";
        private readonly PluginManagementViewModel viewmodel;

        #endregion Fields...

        #region Constructors...

        #region Constructor...

        public PluginManagementView(PluginManagementViewModel viewmodel)
        {
            // Rejects a null view model before any UI is built.
            viewmodel.AssertNotNull(nameof(viewmodel), null);
            this.InitializeComponent();
            // The same instance serves as binding context and is kept for the handlers below.
            this.DataContext = this.viewmodel = viewmodel;
            this.Loaded += this.OnLoadedSetFilter;
        }

        #endregion Constructor...

        #endregion Constructors...

        #region Properties...

        #region IToolView...

        public string Header => ViewName;
        public string ViewId => ViewIdentifier;

        #endregion IToolView...

        #endregion Properties...

        #region Methods...

        #region Dispose...

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

		#endregion Dispose...

		public void Open() { }

        public void Close()
        {
            // Close and Dispose both clear the search text, so a reopened tab starts with an empty
            // search.
            this.TabClosing();
        }

        protected virtual void Dispose(bool dis)
        {
            // dispose explicitly
            if (dis)
            {
                this.TabClosing();
            }
        }

        private void OnLoadedSetFilter(object s, EventArgs e)
        {
            // Expands the first filter only when none is expanded yet; First throws if the filter
            // list is empty.
            if (!this.viewmodel.PackageSourceFilters.Any(f => f.IsExpanded))
            {
                this.viewmodel.PackageSourceFilters.First().IsExpanded = true;
            }

            // Unsubscribing makes this run once, not on every later Loaded such as when the tab is
            // shown again.
            this.Loaded -= this.OnLoadedSetFilter;
        }

        private void OnPackageListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItems = this.PackageList.SelectedItems.OfType<PluginPackage>();
            // Only Any and None states prune the selection; the non-installable items are copied
            // to a list before removal because removing from SelectedItems while enumerating it
            // would fail.
            switch (this.viewmodel.SelectedPackageSourceFilter.State)
            {
                case PackageState.Any:
                case PackageState.None:
                    // remove any selections that can't be installed (installed, or are the same version
                    // from a different source)
                    selectedItems.Where(x => !x.CanInstall).ToList().ForEach(x => this.PackageList.SelectedItems.Remove(x));
                    break;
            }
        }

        private void TabClosing()
        {
            // Reads the view model back from DataContext, so nothing happens if the context is no
            // longer of this type.
            var context = this.DataContext as PluginManagementViewModel;
            // Clears only when the command reports it can execute.
            if (context != null && context.ClearSearchTextCommand.CanExecute(null))
            {
                context.ClearSearchTextCommand.Execute(null);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI so the system opens it with its default
            // handler.
            Process.Start(e.Uri.AbsoluteUri);
        }

        #endregion Methods...
    }
}
