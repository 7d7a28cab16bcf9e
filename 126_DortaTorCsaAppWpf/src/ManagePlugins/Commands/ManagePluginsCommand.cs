/*
 * Opens the plug-in management window and keeps at most one instance of it alive. The first
 * execution creates the window around the shared view model. Later executions restore and focus
 * the existing window. Closing the window clears the reference, so the next execution builds a new
 * one. A PackageState passed as the command parameter selects which package list the view model
 * shows.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels;
using DortaTor.Csa.App.Wpf.ManagePlugins.Views;
using DortaTor.Csa.Package;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.Commands
{
    public sealed class ManagePluginsCommand : CommandBase
    {
        private readonly PluginManagementViewModel pluginManagementViewModel;
        /// <summary>
        /// Null until the first execution, and null again after the window closes; Execute uses
        /// this to decide between creating and reusing a window.
        /// </summary>
        private PluginManagementView pluginManagementView;

        public ManagePluginsCommand(PluginManagementViewModel pluginManagementViewModel)
        {
            pluginManagementViewModel.AssertNotNull("pluginManagementViewModel");
            this.pluginManagementViewModel = pluginManagementViewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return this.pluginManagementViewModel != null;
        }

        public override void Execute(object parameter)
        {
            if (this.pluginManagementView == null)
            {
                this.pluginManagementView = new PluginManagementView(this.pluginManagementViewModel);
                this.pluginManagementView.Closed += PluginManagementViewOnClosed;
            }
            else
            {
                // The window is restored before Focus is called, because focusing alone would
                // leave a minimized window out of view.
                if (this.pluginManagementView.WindowState == System.Windows.WindowState.Minimized)
                {
                    this.pluginManagementView.WindowState = System.Windows.WindowState.Normal;
                }
                this.pluginManagementView.Focus();
            }

            this.pluginManagementView.Show();

            // A parameter that is not a boxed PackageState, including null, yields no value and
            // leaves the current list as it is.
            var packageState = parameter as PackageState?;
            if (packageState.HasValue)
            {
                this.pluginManagementViewModel.ShowPackages(packageState.Value);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private void PluginManagementViewOnClosed(object sender, EventArgs eventArgs)
        {
            // The handler is unhooked and the reference dropped, because a closed WPF window
            // cannot be shown again; Execute then creates a fresh one.
            this.pluginManagementView.Closed -= PluginManagementViewOnClosed;
            this.pluginManagementView = null;
        }
    }
}
