/*
 * Opens the plug-in manager tool tab, optionally steering it by the parameter. A PackageState
 * selects that list. Any other non-null value becomes the search text on the Available list. A
 * null parameter leaves the view model untouched and just docks the view. Unlike the update
 * command, neither constructor checks its arguments for null.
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
    public sealed class ManagePluginsCommand : CommandBase
    {
        private readonly ToolViewStore toolViewStore;
        private readonly IDockingAdapter dockingAdapter;
        private readonly PluginManagementViewModel pluginManagementViewModel;

        /// <summary>
        /// With this constructor the view model field stays null, so only a null parameter can be
        /// executed without failing.
        /// </summary>
        public ManagePluginsCommand(ToolViewStore toolViewStore, IDockingAdapter dockingAdapter)
        {
            this.toolViewStore = toolViewStore;
            this.dockingAdapter = dockingAdapter;
        }

        public ManagePluginsCommand(ToolViewStore toolViewStore, IDockingAdapter dockingAdapter, PluginManagementViewModel pluginManagementViewModel)
            : this(toolViewStore, dockingAdapter)
        {
            this.pluginManagementViewModel = pluginManagementViewModel;
        }

        /// <summary>
        /// Always enabled; whether the view can be found is only checked in Execute.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // A missing view or one of another type both give null here and lead to the
            // AceException below.
            var toolView = toolViewStore.GetToolView("tool.pluginmanager") as PluginManagementView;

            if (toolView != null)
            {
                // A non-null parameter needs the view-model constructor, or the assignment below
                // fails on null. Its ToString value becomes the search text and the available list
                // is shown.
                // The update notice passes the list to show (PackageState.Update).
                if (parameter is PackageState state)
                {
                    pluginManagementViewModel.ShowPackages(state);
                }
                else if (parameter != null)
                {
                    pluginManagementViewModel.SearchText = parameter.ToString();
                    pluginManagementViewModel.ShowPackages(PackageState.Available);
                }

                // The tab is added after either branch or after neither, so every successful
                // Execute docks the view.
                dockingAdapter.AddToolTab(toolView);
            }
            else
            {
                throw new AceException("Could not show tool tab with ViewID=tool.pluginmanager!");
            }
        }
    }
}
