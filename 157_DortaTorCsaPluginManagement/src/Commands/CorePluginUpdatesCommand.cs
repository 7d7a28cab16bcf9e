/*
 * Opens the plug-in manager tool tab showing pending updates. It looks up the view registered as
 * "tool.pluginmanager". It sets the view model's filters so hardware, support, key and board
 * packages are shown and chip packages are hidden, then selects the Update list. Only after that
 * is the view docked as a tab. All three constructor arguments are checked for null.
 */
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PluginManagement.ViewModels;
using DortaTor.Csa.PluginManagement.Views;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Extensions;
using DortaTor.Csa.UI.Management;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Exceptions;
namespace DortaTor.Csa.PluginManagement.Commands
{
    public class CorePluginUpdatesCommand : CommandBase
    {
        private readonly ToolViewStore toolViewStore;
        private readonly IDockingAdapter dockingAdapter;
        private readonly PluginManagementViewModel pluginManagementViewModel;

        public CorePluginUpdatesCommand(ToolViewStore toolViewStore, IDockingAdapter dockingAdapter, PluginManagementViewModel pluginManagementViewModel)
        {
            toolViewStore.AssertNotNull(nameof(toolViewStore));
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            pluginManagementViewModel.AssertNotNull(nameof(pluginManagementViewModel));

            this.toolViewStore = toolViewStore;
            this.dockingAdapter = dockingAdapter;
            this.pluginManagementViewModel = pluginManagementViewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // The command is always enabled; a missing view is only detected when Execute runs.
            return true;
        }

        public override void Execute(object parameter)
        {
            // The "as" cast means a view of another type is handled the same as no view: the
            // AceException below is thrown.
            var toolView = toolViewStore.GetToolView("tool.pluginmanager") as PluginManagementView;

            if (toolView != null)
            {
                // The filters and the list choice are set before the tab is added, so the view
                // model is fully configured before the view is docked.
                pluginManagementViewModel.ShowHardwarePackages = true;
                pluginManagementViewModel.ShowSupportPackages = true;
                pluginManagementViewModel.ShowKeyPackages = true;
                pluginManagementViewModel.ShowBoardPackages = true;
                pluginManagementViewModel.ShowChipPackages = false;
                pluginManagementViewModel.ShowPackages(PackageState.Update);

                dockingAdapter.AddToolTab(toolView);
            }
            else
            {
                throw new AceException("Could not show tool tab with ViewID=tool.pluginmanager!");
            }
        }
    }
}
