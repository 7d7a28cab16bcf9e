using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DeviceViewDesigner.Communication;
using DeviceViewDesigner.ViewModels;
using DeviceViewDesigner.Views;
using DortaTor.Csa;
using DortaTor.Csa.UI.Themes;

namespace DeviceViewDesigner
{
    /// <summary>
    /// The designer's start: it loads the plug-ins of the program folder's Plugins folder; with /pipe=NAME it serves
    /// the host's window requests on that named pipe, otherwise it opens the designer (with the device view file
    /// of the command line, which the designer view opens when loaded).
    /// </summary>
    public partial class App : Application
    {
        private CommandInterpreter interpreter;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var pluginsFolder = Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "Plugins");
            var createViewModel = PluginHost.Load(Directory.Exists(pluginsFolder) ? Directory.GetDirectories(pluginsFolder) : new string[0]);
            // As in the main program: the theme dictionaries of the loaded UI assemblies (the block sizes and styles
            // that the device view's blocks look up) merge into the application resources.
            ThemeSelector.ApplyPreferredTheme();

            var pipe = e.Args.FirstOrDefault(a => a.StartsWith("/pipe=", StringComparison.OrdinalIgnoreCase));
            if (pipe != null)
            {
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                interpreter = new CommandInterpreter(new NamedPipeServer(), new WindowFactory(createViewModel));
                interpreter.StartServer(pipe.Substring("/pipe=".Length));
                return;
            }

            var viewModel = createViewModel();
            var toolbar = new ToolbarView(viewModel);
            DockPanel.SetDock(toolbar, Dock.Top);
            MainWindow = new Window { Title = "Device View Designer", Content = new DockPanel { Children = { toolbar, new DesignerView(viewModel) } } };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            interpreter?.Dispose();
            base.OnExit(e);
        }
    }
}
