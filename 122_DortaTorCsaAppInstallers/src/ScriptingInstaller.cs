/*
 * Registers the scripting feature with Windsor: a script-manager session element, scripting
 * settings, the script runner, recorder and generator extension points, the script manager, the
 * script node view and its view model, auto-complete with its list providers, and the script
 * transactions. Several types are exposed under two services at once. The same singleton is then
 * found either through a shared base service such as ExtensionPoint or ISettingsProvider, or by
 * its own type. Each transaction gets a name built by AddStandard with its own standard
 * transaction ID.
 */
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Evaluation.UI.Views;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Sessions;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI.Management;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.Csa.App.Installers
{
    public class ScriptingInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Windsor does not resolve string or int from the container, so fixed values are
            // supplied for ScriptManagerSessionElement's constructor parameters of those types.
            // Dependency.OnValue<T> matches a parameter by its type.
            container.Register(Component.For<ISessionElement>()
                                   .ImplementedBy<ScriptManagerSessionElement>()
                                   .LifeStyle.Singleton
                                   .DependsOn(Dependency.OnValue<string>("Scripts"))
                                   .DependsOn(Dependency.OnValue<int>(5)));

            container.Register(Component.For<ISettingsProvider, ScriptingConfiguration>().ImplementedBy<ScriptingConfiguration>().LifestyleSingleton());

            // These three, and AutoComplete below, share the ExtensionPoint service. Code that
            // asks for all ExtensionPoint components receives each of them, while each also
            // remains reachable by its concrete type.
            container.Register(Component.For<ExtensionPoint, ScriptRunnerExtensionPoint>().LifestyleSingleton());
            container.Register(Component.For<ExtensionPoint, ScriptRecorderExtensionPoint>().LifestyleSingleton());
            container.Register(Component.For<ExtensionPoint, ScriptGeneratorExtensionPoint>().LifestyleSingleton());
            // IScriptManager and ScriptManager map to one singleton, so callers using either
            // service see the same state.
            container.Register(Component.For<IScriptManager, ScriptManager>().ImplementedBy<ScriptManager>().LifestyleSingleton());

            container.Register(Component.For<ScriptNodeViewModel>().LifestyleTransient());
            // This transient view is registered under a fixed name so it can be picked out by that
            // name among other IObjectNodeView components.
            container.Register(Component.For<IObjectNodeView>().ImplementedBy<ScriptNodeView>().Named("workview.scriptrunner").LifeStyle.Transient);

            container.Register(Component.For<ExtensionPoint, AutoComplete>().LifestyleSingleton());
            // These four providers share IAutoCompleteListProvider without explicit names. Windsor
            // names each one after its implementation type, so they do not clash. Resolving one
            // provider returns the first registered, TransactionAutoCompleteListProvider. With no
            // lifestyle given, each is a singleton.
            container.Register(Component.For<IAutoCompleteListProvider>().ImplementedBy<TransactionAutoCompleteListProvider>());
            container.Register(Component.For<IAutoCompleteListProvider>().ImplementedBy<Evaluation.Remoting.TransactionParameterAutoCompleteProvider>());
            container.Register(Component.For<IAutoCompleteListProvider>().ImplementedBy<ClientAutoCompleteListProvider>());
            container.Register(Component.For<IAutoCompleteListProvider>().ImplementedBy<ContextAutoCompleteListProvider>());

            // Every script transaction here is named through AddStandard with a distinct
            // StandardTransactionId. Reusing an ID that yields an existing name would make
            // registration throw.
            container.Register(Component.For<OpenScriptTransaction>().Named(typeof(OpenScriptTransaction).AddStandard(Transactions.StandardTransactionId.OpenScript)));
            container.Register(Component.For<CloseScriptTransaction>().Named(typeof(CloseScriptTransaction).AddStandard(Transactions.StandardTransactionId.CloseScript)));
            container.Register(Component.For<RunScriptTransaction>().Named(typeof(RunScriptTransaction).AddStandard(Transactions.StandardTransactionId.RunScript)));
            container.Register(Component.For<StopScriptTransaction>().Named(typeof(StopScriptTransaction).AddStandard(Transactions.StandardTransactionId.StopScript)));
            container.Register(Component.For<SaveScriptTransaction>().Named(typeof(SaveScriptTransaction).AddStandard(Transactions.StandardTransactionId.SaveScript)));
            container.Register(Component.For<ListSupportedScriptsTransaction>().Named(typeof(ListSupportedScriptsTransaction).AddStandard(Transactions.StandardTransactionId.ListSupportedScripts)));
            container.Register(Component.For<SelectScriptRunnerTransaction>().Named(typeof(SelectScriptRunnerTransaction).AddStandard(Transactions.StandardTransactionId.SelectScriptRunner)));
        }
    }
}
