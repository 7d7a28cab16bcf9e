using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DeviceViewDesigner.Communication;
using DeviceViewDesigner.ViewModels;
using DeviceViewDesigner.Views;
using DortaTor.Csa;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.UI.Device;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;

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
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            var pluginsFolder = Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "Plugins");
            foreach (var pluginFolder in Directory.Exists(pluginsFolder) ? Directory.GetDirectories(pluginsFolder) : new string[0])
            {
                repository.LoadPlugin(new PluginFolderInfo(pluginFolder));
            }

            Func<DeviceViewDesignerViewModel> createViewModel = () => new DeviceViewDesignerViewModel(
                repository.Plugins.SelectMany(p => p.Extensions), new DiagramDeviceBlockFactory(), container.Resolve<IGenericFactory>());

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
