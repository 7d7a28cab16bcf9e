/*
 * Builds the fixtures the code generation tests run on: a Windsor container wired with the plug-in
 * services, the remoting port and every generator, plus simple macro, command, parameter and
 * message-box types. Host.Create must be called before LoadPlugin, since the repository takes its
 * factory, extension manager and XML cache from that container. RecordedMacro holds
 * RecordedCommand objects, whose Parameter values the generators read. Answers replies to message
 * boxes and records each question.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Remoting;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Tests
{
    /// <summary>
    /// The container as the application sets it up for code generation: the plug-in host, the remoting port
    /// setting and the generator registrations of the evaluation installer.
    /// </summary>
    internal sealed class Host
    {
        /// <summary>
        /// Plug-in folders are looked up under "Plugins" beside the test assembly, not under the
        /// working directory.
        /// </summary>
        private static readonly string PluginsFolder = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "Plugins");

        private Host(IWindsorContainer container)
        {
            Container = container;
        }

        public IWindsorContainer Container { get; }

        public static Host Create()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // The true argument lets Castle resolve an empty collection when nothing is registered
            // for a collection dependency.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<NoIncludes>());
            // Fixed port 2357, which the generated client code must contain.
            container.Register(Component.For<IRemotingServerConfiguration>().ImplementedBy<SinglePortRemotingServerConfiguration>().DependsOn(new Arguments().AddTyped(2357)).LifestyleSingleton());

            // One singleton serves both services, so the extension point the plug-ins feed is the
            // same factory the tests resolve.
            container.Register(Component.For<ExtensionPoint, ICodeGeneratorFactory>().ImplementedBy<CodeGeneratorFactory>().LifestyleSingleton());
            // Each built-in generator is registered under the name ComponentName gives its type,
            // with no lifestyle set.
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<CSharpGenerator>().Named(typeof(CSharpGenerator).ComponentName()));
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<AceHexGenerator>().Named(typeof(AceHexGenerator).ComponentName()));
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<HexGenerator>().Named(typeof(HexGenerator).ComponentName()));
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<MacroGenerator>().Named(typeof(MacroGenerator).ComponentName()));
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<MatlabGenerator>().Named(typeof(MatlabGenerator).ComponentName()));
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<PythonGenerator>().Named(typeof(PythonGenerator).ComponentName()));
            return new Host(container);
        }

        /// <summary>
        /// Loads the plug-in of a folder under the test's Plugins folder into a repository, one folder at a time.
        /// </summary>
        public PluginRepository LoadPlugin(string folder)
        {
            // Each call makes a new repository, so a plug-in can be unloaded only through the
            // repository that loaded it.
            var repository = new PluginRepository(Container.Resolve<PluginFactoryBase>(), null, Container.Resolve<ExtensionPointManager>(), Container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, folder)));
            return repository;
        }

        /// <summary>
        /// Answers false for every element, so no XML element counts as an include-file element.
        /// </summary>
        private sealed class NoIncludes : IXElementInfo
        {
            public bool IsIncludeFileElement(XElement element) => false;
        }
    }

    /// <summary>
    /// A recorded macro, with the command properties the macro tool gives the generators.
    /// </summary>
    internal sealed class RecordedMacro : IMacro
    {
        /// <summary>
        /// The array is kept as given, in recorded order.
        /// </summary>
        public RecordedMacro(params IMacroCommand[] commands)
        {
            ReadOnlyIMacros = commands;
        }

        public IReadOnlyCollection<IMacroCommand> ReadOnlyIMacros { get; }
    }

    internal sealed class RecordedCommand : IMacroCommand
    {
        /// <summary>
        /// Leaves Command null, which makes the command a comment; set Comment and CommentIndicator
        /// through the initialisers.
        /// </summary>
        public RecordedCommand()
        {
        }

        public RecordedCommand(string command, string transactionName, string context, params IMacroParameter[] parameters)
        {
            Command = command;
            TransactionName = transactionName;
            Context = context;
            Parameters = parameters;
        }

        /// <summary>
        /// Null and empty Command both count as a comment.
        /// </summary>
        public bool IsComment => string.IsNullOrEmpty(Command);
        public string Comment { get; set; }
        public string Command { get; }
        public bool Skip { get; set; }
        public bool Breakpoint { get; set; }
        public string CommentIndicator { get; set; }
        public string TransactionName { get; }
        /// <summary>
        /// The empty default holds only for comment commands; the four-argument constructor
        /// overwrites it, with null if null is passed.
        /// </summary>
        public string Context { get; } = string.Empty;
        /// <summary>
        /// Empty by default, so comment commands enumerate no parameters.
        /// </summary>
        public IEnumerable<IMacroParameter> Parameters { get; } = Enumerable.Empty<IMacroParameter>();
    }

    internal sealed class Parameter : IMacroParameter
    {
        public Parameter(int position, string name, object value)
        {
            Position = position;
            Name = name;
            Value = value;
        }

        public int Position { get; }
        public string Name { get; }
        /// <summary>
        /// Taken from the runtime value, so Value must be non-null before Type is read.
        /// </summary>
        public Type Type => Value.GetType();
        public object Value { get; }
    }

    /// <summary>
    /// Answers the question whether to replace an existing solution folder as set, and never opens the solution.
    /// </summary>
    internal sealed class Answers : IMessageBoxService
    {
        private readonly MessageBoxResult replace;

        public Answers(MessageBoxResult replace)
        {
            this.replace = replace;
        }

        public List<string> Questions { get; } = new List<string>();

        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            Questions.Add(parameters.Text);
            // Only texts containing "replace" get the configured answer; any other question, such
            // as the one about opening the solution, gets No. Every text is recorded first, in the
            // order asked.
            return parameters.Text.Contains("replace") ? replace : MessageBoxResult.No;
        }
    }
}
