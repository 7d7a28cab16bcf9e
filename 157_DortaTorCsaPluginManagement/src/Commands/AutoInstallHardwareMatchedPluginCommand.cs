/*
 * Turns a hardware ID string into a plug-in install through the view model. CanExecute accepts
 * only a non-empty string. Execute passes that string to InstallPluginByHardwareIdMatch. Any
 * exception from the install is written to the trace log and then rethrown as an AceException
 * whose message carries the ID, the original message and the full exception text.
 */
using System;
using DortaTor.Csa.PluginManagement.ViewModels;
using DortaTor.Csa.UI.Commands;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Exceptions;
namespace DortaTor.Csa.PluginManagement.Commands
{
    public class AutoInstallHardwareMatchedPluginCommand : CommandBase
    {
        private readonly PluginManagementViewModel pluginManagementViewModel;                                                               
        public AutoInstallHardwareMatchedPluginCommand(PluginManagementViewModel pluginManagementViewModel)
        {
            pluginManagementViewModel.AssertNotNull(nameof(pluginManagementViewModel));
            this.pluginManagementViewModel = pluginManagementViewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(parameter as string);
        }
        public override void Execute(object parameter)
        {
            // A null, empty or non-string parameter throws here even though CanExecute only
            // reports false for it, so the CanExecute check below always passes when reached.
            if (string.IsNullOrEmpty(parameter as string))
            {
                throw new ArgumentNullException("parameter");
            }

            if (CanExecute(parameter))
            {
                string hardwareId = parameter as string;
                try
                {
                    this.pluginManagementViewModel.InstallPluginByHardwareIdMatch(hardwareId);
                }
                catch (Exception ex)
                {
                    Logging.TraceLogger.WriteLine($"Error occurred while automatically installing Plugin : {hardwareId}\n{ex.Message}\n{ex}");
                    throw new AceException($"Error occurred while automatically installing Plugin : {hardwareId}\n{ex.Message}\n{ex}");
                }
            }
        }
    }
}
