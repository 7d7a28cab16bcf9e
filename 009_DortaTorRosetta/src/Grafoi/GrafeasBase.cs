using DortaTor.Rosetta.ArrayShapeDiscriminators;
using DortaTor.Rosetta.BinaryFileDiscriminators;
using DortaTor.Rosetta.CodeBuilderTypes;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.EnumValueProviders;
using DortaTor.Rosetta.NamingConventions;
using DortaTor.Rosetta.SpecialEntries;
using DortaTor.Rosetta.StandAloneDiscriminators;
using DortaTor.Rosetta.StructFieldProviders;
using DortaTor.Rosetta.VariableNameProviders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using static DortaTor.Rosetta.ArrayShapeDiscriminators.ArrayShapeDiscriminationHelpers;
using DortaTor.CodeGeneration.Strings;
using DortaTor.CodeGeneration.Documentation.Types;
using DortaTor.CodeGeneration.Documentation.DocStringProviders;

namespace DortaTor.Rosetta.Grafoi
{
    /// <summary>
    /// Provides a base class for all client-side methods to convert between desired constructs and the HX language
    /// </summary>
    public abstract class GrafeasBase : IOneLineGrafeas,
                                         IManagedScopeCodeBuilderFactory,
                                         IMultiTypeDocProvider<string>,
                                         IClassDocStringProvider<string>,
                                         IConstructorDocStringProvider<string>,
                                         IEnumDocStringProvider<string>,
                                         IMethodDocStringProvider<string>,
                                         IInlineRefDocStringProvider<string>
    {

        #region Strategies/policies/tunable parameters
        /// <summary>
        /// Provides a gateway for dictating how to handle arrays.
        /// </summary>
        protected IArrayShapeDiscriminator arrayShapeDiscriminator;

        /// <summary>
        /// Provides a gateway for dictating what objects are considered devices
        /// </summary>
        protected IContextObjectProvider contextObjectProvider;

        /// <summary>
        /// Provides a gateway for retrieving a struct's contained fields
        /// </summary>
        protected IStructFieldProvider structFieldProvider;

        /// <summary>
        /// Provides a gateway for initializing contextual devices.
        /// </summary>
        protected IDeviceContextInitializationProvider deviceContextInitializationProvider;

        /// <summary>
        /// Provides a gateway for dictating whether a byte[] object should be passed to the IL as an actual byte array, or as a straight-up binary file
        /// </summary>
        protected IBinaryFileDiscriminator binaryFileDiscriminator;

        /// <summary>
        /// Provides a gateway for using a getter to determine whether a method invocation is in fact a getter.
        /// </summary>
        protected IGetterDiscriminator getterDiscriminator;

        /// <summary>
        /// Determines the behavior when a method invocation entry is determined to be a getter.
        /// </summary>
        public GetterReadbackMode GetterReadbackMode { get; set; }

        /// <summary>
        /// Determines the behavior when a log entry happens to be many layers deep.
        /// </summary>
        public HigherLayerBehavior HigherLayerBehavior { get; set; }

        /// <summary>
        /// Provides a gateway for determinging parameter direction of method arguments
        /// </summary>
        protected IParameterDirectionProvider parameterDirectionProvider;

        /// <summary>
        /// Provides a gateway for dictating prior initialization for complicated objects.
        /// </summary>
        private IPriorInitializationDiscriminator priorInitializationDiscriminator;

        /// <summary>
        /// Provides a gateway for defining what objects should be passed to the IL as stand-alones as opposed to
        /// objects that can be embedded in method calls.
        /// </summary>
        private IStandAloneDiscriminator standAloneDiscriminator;

        /// <summary>
        /// Provides a gateway for determining enum values by any means available
        /// </summary>
        protected IEnumValueProvider enumValueProvider;

        /// <summary>
        /// Provides a gateway for variable names
        /// </summary>
        protected IVariableNameProvider variableNameProvider;

        #endregion

        #region Settable attributes

        /// <summary>
        /// Writes out the starting indentations for initializing a stand-alone as they would occur within a task represented by a class.
        /// </summary>
        public virtual int startingIndent { get; set; } = 1;

        /// <summary>
        /// Provides a prefix to all commented text.
        /// </summary>
        public string CommentPrefix { get; set; }

        /// <summary>
        /// Provides a suffix to all commented text.
        /// </summary>
        public string CommentSuffix { get; set; }

        /// <summary>
        /// Provides a custom comment body, above which the header is placed
        /// </summary>
        public string CustomCommentSection { get; set; }

        /// <summary>
        /// Provides a custom section in the Main (closeout) procedure call
        /// </summary>
        public string CustomCloseoutSection { get; set; }

        /// <summary>
        /// Provides a custom section for device setup
        /// </summary>
        public string CustomDeviceInitializationSection { get; set; }

        /// <summary>
        /// Provides a system-agnostic tool for indenting snippets.
        /// </summary>
        public IIndenter Indenter { get; set; } = new FourSpaceIndenter();

        /// <summary>
        /// Provides a default number of indents for a stand-alone (4 = SADs)
        /// </summary>
        public virtual int StandAloneIndents { get; set; }

        /// <summary>
        /// Provides a main file name that is guaranteed to be unique as compared 
        /// to the file scripts as defined by the various Apps
        /// </summary>
        public virtual string MainFileName { get; set; } = "main";

        /// <summary>
        /// Provides a main function name that is guaranteed to be unique as compared 
        /// to the function definitions within the file scripts
        /// </summary>
        public virtual string MainFunctionName { get; set; } = "main";

        /// <summary>
        /// Provides a custom include section for including required system libraries
        /// </summary>
        public string CustomIncludeSection { get; set; }

        /// <summary>
        /// True to reuse objects within a single procedure call
        /// </summary>
        public bool ReuseObjects { get; set; }

        /// <summary>
        /// True to consolidate stand-alone modules. Only applicable if
        /// ReuseObjects is also true.
        /// </summary>
        public bool ConsolidateStandAlones { get; set; }

        /// <summary>
        /// Provides a gateway for retrieving variable name elements for methods and structs.
        /// Obsolete. Use VariableNameProvider instead.
        /// </summary>
        [Obsolete("Use VariableNameProvider instead.")]
        public VariableNameElements VariableNameElements
        {
            get
            {
                // Works only when the current provider is the elements-based one. Any other
                // provider throws rather than returning partial settings.
                var elemProvider = VariableNameProvider as ElementsVariableNameProvider;
                if(elemProvider != null)
                {
                    return elemProvider.VariableNameElements;
                }
                else
                {
                    throw new InvalidOperationException("VariableNameProvider is not an ElementsVariableNameProvider.");
                }
            }
            // Setting replaces the whole provider, discarding any custom provider that was set
            // before.
            set { VariableNameProvider = new ElementsVariableNameProvider(value); }
        }

        /// <summary>
        /// Maps a recorded method id to the client-side method name.
        /// </summary>
        public IClientSideMethodNameProvider ClientSideMethodNameProvider
        {
            get { return clientSideMethodNameProvider; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(ClientSideMethodNameProvider));
                clientSideMethodNameProvider = value;
            }
        }

        private IClientSideMethodNameProvider clientSideMethodNameProvider;

        /// <summary>
        /// Tells which byte arrays are written as text; with none set, no array is.
        /// </summary>
        public IStringDiscriminator StringDiscriminator { get; set; }

        /// <summary>
        /// Code the writer runs when a call returns an error.
        /// </summary>
        public virtual string CustomErrorHandling { get; set; }

        /// <summary>
        /// Provides a gateway for retrieving variable names for method invocations.
        /// </summary>
        public IVariableNameProvider VariableNameProvider
        {
            get { return variableNameProvider; }
            set
            {
                // Every strategy setter rejects null, so the strategies set in the constructor can
                // never be cleared.
                ExceptionHelpers.AssertNotNull(value, nameof(VariableNameProvider));
                variableNameProvider = value;
            }
        }

        /// <summary>
        /// Provides a gateway for dictating what objects are considered devices
        /// </summary>
        public IContextObjectProvider ContextObjectProvider
        {
            get { return contextObjectProvider; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(ContextObjectProvider));
                contextObjectProvider = value;
            }
        }

        /// <summary>
        /// Provides a gateway for dictating whether a byte[] object should be passed to the IL as an actual byte array, or as a straight-up binary file
        /// </summary>
        public IBinaryFileDiscriminator BinaryFileDiscriminator
        {
            get { return binaryFileDiscriminator; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(BinaryFileDiscriminator));
                binaryFileDiscriminator = value;
            }
        }

        /// <summary>
        /// Provides a gateway for dictating what objects are considered getters
        /// </summary>
        public IGetterDiscriminator GetterDiscriminator
        {
            get { return getterDiscriminator; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(GetterDiscriminator));
                getterDiscriminator = value;
            }
        }

        /// <summary>
        /// Provides a gateway for determining parameter directions
        /// </summary>
        public IParameterDirectionProvider ParameterDirectionProvider
        {
            get { return parameterDirectionProvider; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(ParameterDirectionProvider));
                parameterDirectionProvider = value;
            }
        }

        /// <summary>
        /// Provides a gateway for dictating prior initialization for complicated objects.
        /// </summary>
        public IPriorInitializationDiscriminator PriorInitializationDiscriminator
        {
            get { return priorInitializationDiscriminator; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(PriorInitializationDiscriminator));
                priorInitializationDiscriminator = value;
            }
        }

        /// <summary>
        /// Provides a gateway for defining what objects should be passed to the IL as stand-alones as opposed to
        /// objects that can be embedded in method calls.
        /// </summary>
        public virtual IStandAloneDiscriminator StandAloneDiscriminator
        {
            get { return standAloneDiscriminator; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(StandAloneDiscriminator));
                standAloneDiscriminator = value;
                // Any non-trivial discriminator turns on object reuse, because stand-alone
                // variables must be referenced by their stored names in later calls. Setting back
                // to trivial does not turn reuse off again.
                if (!(value is TrivialStandAloneDiscriminator))
                    ReuseObjects = true;
            }
        }

        /// <summary>
        /// Provides a gateway for determining when a struct is defined as which fields
        /// </summary>
        public IStructFieldProvider StructFieldProvider
        {
            get { return structFieldProvider; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(StructFieldProvider));
                structFieldProvider = value;
            }
        }

        /// <summary>
        /// Provides a gateway for initializing device contexts.
        /// </summary>
        public IDeviceContextInitializationProvider DeviceContextInitializationProvider
        {
            get { return deviceContextInitializationProvider; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(DeviceContextInitializationProvider));
                deviceContextInitializationProvider = value;
            }
        }

        /// <summary>
        /// Provides a gateway for determining enum values by any means available
        /// </summary>
        public IEnumValueProvider EnumValueProvider
        {
            get { return enumValueProvider; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(EnumValueProvider));
                enumValueProvider = value;
            }
        }

        /// <summary>
        /// Dictates whether classes (structs and arrays) can have docstrings written for them.
        /// If true (default), each array or struct will have a docstring written for the class
        /// itself, as well as for each method, parameter, field, etc. within the class.
        /// </summary>
        public virtual bool WriteClassDocstrings { get; set; } = true;

        /// <summary>
        /// Dictates whether enums can have docstrings written for them.
        /// </summary>
        public virtual bool WriteEnumDocstrings { get; set; } = true;

        /// <summary>
        /// Dictates whether methods can have docstrings written for them,
        /// including the return and parameters fields.
        /// </summary>
        public virtual bool WriteMethodDocstrings { get; set; } = true;

        /// <summary>
        /// Dictates whether constructors can have docstrings written for them,
        /// including the return and parameters fields.
        /// </summary>
        public virtual bool WriteConstructorDocstrings { get; set; } = true;

        #endregion

        #region Constructor

        /// <summary>
        ///  Dummy constructor
        /// </summary>
        public GrafeasBase()
        {
            // Defaults are set through the properties so the null checks apply. The trivial
            // stand-alone discriminator is used, so ReuseObjects stays false until a real one is
            // set.
            ArrayShapeDiscriminator = new CriteriaArrayShapeDiscriminator(VerticalArrayShapeCriteria.AllZeroes | VerticalArrayShapeCriteria.AllNull);
            BinaryFileDiscriminator = new TrivialBinaryFileDiscriminator();
            ContextObjectProvider = new TrivialContextObjectProvider();
            GetterDiscriminator = new TrivialGetterDiscriminator();
            GetterReadbackMode = GetterReadbackMode.None;
            HigherLayerBehavior = HigherLayerBehavior.FlattenWithComments;
            ParameterDirectionProvider = new DefaultParameterDirectionProvider();
            // The prior initialization discriminator receives this instance while the constructor
            // is still running, so it sees whatever state has been set up to this point.
            PriorInitializationDiscriminator = new DefaultPriorInitializationDiscriminator(this);
            StandAloneDiscriminator = new TrivialStandAloneDiscriminator();
            StructFieldProvider = new TrivialStructFieldProvider();
            EnumValueProvider = new TrivialEnumValueProvider();
            VariableNameProvider = new ElementsVariableNameProvider(VariableNameElements.Indexer);
            // ReuseObjects is set after the stand-alone discriminator, so any reuse switched on by
            // that setter is explicitly reset to false here.
            ReuseObjects = false;
            StandAloneIndents = 0;
            ClientSideMethodNameProvider = new FlexClientSideMethodNameProvider(new StripKayRaldarenIdServerSideMethodNameProvider(new NamespaceEnumerationProvider()));
        }

        #endregion

        #region Stand-alone wrangling

        /// <summary>
        /// Provides a central point for storing stored object names based on common method parameters.
        /// 
        /// For example, a ReadTarget call and a SetDevicePowerMode call will
        /// store the resultant output into their TargetData_Payload or OpModePayloadData parameters. Should a prior call affect the state of these
        /// parameters, it will screw up the behavior of subsequent calls that may have otherwise relied on the user-provided objects as parameters.
        /// </summary>
        protected Dictionary<object, string> objectStore = new Dictionary<object, string>();

        /// <summary>
        /// Provides a gateway for storing stand-alone variable names into the object store.
        /// </summary>
        protected Dictionary<object, CodeModule> standAloneModules = new Dictionary<object, CodeModule>();

        /// <summary>
        /// Keeps track of the variable names handed out per base name, and the objects they were handed out for.
        /// </summary>
        private Dictionary<string, Dictionary<object, string>> nonOptionalIndexedVariableNameLookup = new Dictionary<string, Dictionary<object, string>>();

        /// <summary>
        /// Retrieve all stand-alone modules and empty the underlying stand-alone collection.
        /// For consolidation if ReuseObjects is false.
        /// </summary>
        public CodeModuleCollection<CodeModule> RetrieveStandAloneModules()
        {
            // Copies the values before clearing, so the returned collection keeps its modules
            // after the store is emptied.
            var modules = new CodeModuleCollection<CodeModule>(standAloneModules.Values.ToList());
            standAloneModules.Clear();
            return modules;
        }

        /// <summary>
        /// Consolidates binary files and other stand-alone modules into a code builder.
        /// </summary>
        /// <returns></returns>
        public ProcedureCallCodeBuilder ConsolidateStandAloneModules()
        {
            // Binary files stay in the store. Only the other modules are merged into one builder
            // and removed.
            var binFiles = standAloneModules.Values.OfType<BinaryFile>().ToList();
            var otherModules = standAloneModules.Values.Except(binFiles).ToList();
            // With no other modules an empty builder is returned, and the store is left unchanged.
            if (otherModules.Count == 0) return new ProcedureCallCodeBuilder(this);

            // Merging requires at least one module, which the check above guarantees.
            var otherModulesBuilder = otherModules.Select(a => a.CodeBuilder).Aggregate(ProcedureCallCodeBuilder.Merge);
            // Each merged module is removed by finding its key through a reverse lookup by value,
            // since the list holds modules rather than objects.
            otherModules.ForEach(p => standAloneModules.Remove(standAloneModules.FirstOrDefault(a => a.Value == p).Key));
            return otherModulesBuilder;
        }
        #endregion

        #region Writer helpers
        /// <summary>
        /// The indentation for a number of levels.
        /// </summary>
        protected string Indents(int indents) => Indenter.Indent(indents);

        /// <summary>
        /// True when the string discriminator takes the value for text.
        /// </summary>
        protected bool IsString(object obj) => StringDiscriminator?.ObjectIsString(obj) ?? false;
        #endregion

        #region Comment Helper
        /// <summary>
        /// Provides a gateway for writing commented text.
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        protected string Comment(string comment)
        {
            return CommentPrefix + comment + CommentSuffix;
        }
        #endregion    
    
        #region Language constructs
        /// <summary>
        /// Pauses execution for Sleep Time
        /// </summary>
        /// <param name="sleepTime_s"></param>
        /// <returns></returns>
        protected virtual string Sleep(double sleepTime_s)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Device context stuff
        /// <summary>
        /// Retrieves any and all contextual parent instances in the collection of the provided tasks
        /// </summary>
        /// <param name="tasks">asks to iterate over</param>
        /// <returns></returns>
        protected virtual HashSet<object> AllParentContextObjectsInMultipleLogs(IEnumerable<ICodeTask> tasks)
        {
            // The set uses the provider's comparer, so contexts the provider treats as equal
            // collapse into one named device across all tasks.
            return new HashSet<object>(tasks.SelectMany(AllParentContextObjectsInLog), ContextObjectProvider.ContextObjectComparer);
        }

        /// <summary>
        /// Retrieves any and all contextual parent instances in the provided log
        /// </summary>
        /// <param name="task">ask to iterate on</param>
        /// <returns></returns>
        public virtual HashSet<object> AllParentContextObjectsInLog(ICodeTask task)
        {
            return new HashSet<object>(FlattenAsNeeded(task.Procedure).SelectMany(AllParentContextObjectsInLogEntry), ContextObjectProvider.ContextObjectComparer);
        }

        /// <summary>
        /// Retrieves all context objects in the provided log's single entry.
        /// </summary>
        /// <param name="logEntry">LogEntry to evaluate.</param>
        /// <returns></returns>
        protected virtual HashSet<object> AllParentContextObjectsInLogEntry(ILogEntry logEntry)
        {

            var contextObjects = new HashSet<object>(ContextObjectProvider.ContextObjectComparer);

            //Add the execution context
            if (logEntry is IMethodInvocationLogEntry methodInvocationLogEntry)
            {
                // Only method invocations contribute a device, resolved to its root context so
                // that children of one device share a single variable.
                contextObjects.Add(ContextObjectProvider.GetRootContextObject(methodInvocationLogEntry.ExecutionContext));
            }
            return contextObjects;
        }

        /// <summary>
        /// Retrieves a variable name by device from a provided collection of device contexts.
        /// 
        /// The keys, or defined instance paragons, are defined here. For example, SpiEngineClient
        /// has been a paragon for any and all instances in this class.
        /// </summary>
        /// <param name="contextObjects"></param>
        /// <returns></returns>
        protected virtual Dictionary<object, string> GetNamedDevices(HashSet<object> contextObjects)
        {
            var namedDevices = new Dictionary<object, string>();

            // Order follows the HashSet enumeration, so which of two same-type contexts gets index
            // 0 is not fixed by this code.
            contextObjects.ToList().ForEach((deviceContext) =>
            {
                // The index is the number of already-named contexts of the exact same runtime
                // type. Two SpiClient objects become spiClient_0 and spiClient_1, while a context
                // of another type starts again at 0.
                var numContextObjectsOfType = namedDevices.Keys.Where(key => key.GetType().Equals(deviceContext.GetType())).Count();
                namedDevices.Add(deviceContext, NamedDevice(deviceContext, numContextObjectsOfType));
            });
            return namedDevices;

        }

        /// <summary>
        /// Provides the device context's variable name
        /// </summary>
        /// <param name="deviceContext"></param>
        /// <param name="index">The device index</param>
        /// <returns></returns>
        protected virtual string NamedDevice(object deviceContext, int index)
        {
            // Only the first letter is lowercased, for example "SpiClient" becomes "spiClient". An
            // empty type name would fail here, but runtime type names are never empty.
            var deviceContextName = deviceContext.GetType().Name;
            var firstLetterLowerCase = deviceContextName.ElementAt<char>(0).ToString().ToLower();
            return $"{firstLetterLowerCase}{deviceContextName.Substring(1)}_{index}";
        }

        /// <summary>
        /// Provides a device initializer. By default, does nothing.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="device"></param>
        /// <param name="deviceName"></param>
        /// <param name="indents">How many indents should be applied to the snippet</param>
        public virtual void WriteDeviceInitialization(ProcedureCallCodeBuilder builder, object device, string deviceName, int indents = 0)
        {
            var deviceInit = new StringBuilder();
            DeviceContextInitializationProvider.InitializeDevice(deviceInit, device, deviceName);
            // A provider that writes nothing produces no snippet, so devices without setup add no
            // blank lines.
            if (deviceInit.Length > 0)
            {
                builder.AddCodeSnippet(new CodeSnippet(deviceInit.ToString(), CodeSnippetType.DeviceInitialization, indents, true));
            }
        }

        /// <summary>
        /// Iterates over the provided named devices and initializes them over the range of the procedural context.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="namedDevices"></param>
        /// <param name="indents"></param>
        protected virtual void WriteDeviceContexts(ProcedureCallCodeBuilder builder, Dictionary<object, string> namedDevices, int indents = 0)
        {
            namedDevices.ToList().ForEach((kvp) =>
            {
                WriteDeviceInitialization(builder, kvp.Key, kvp.Value, indents);
            });
            // The custom section is added once after all devices, not per device.
            if (!string.IsNullOrWhiteSpace(CustomDeviceInitializationSection))
            {
                builder.AddCodeSnippet(new CodeSnippet(CustomDeviceInitializationSection, CodeSnippetType.DeviceInitialization, indents));
            }
        }

        #endregion

        #region Interface compliance section for the IOneLineGrafeas

        /// <summary>
        /// Writes the context (imports, device setup, etc.) for the provided task to the provided builder.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="builder"></param>
        /// <param name="namedDevices"></param>
        /// <param name="otherNecessaryAssemblyImports"></param>
        public abstract void WriteContext(ICodeTask task, ProcedureCallCodeBuilder builder, Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null);

        /// <summary>
        /// Writes the closeout context for the provided task to the provided builder.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="builder"></param>
        public abstract void WriteCloseoutContext(ICodeTask task, ProcedureCallCodeBuilder builder);

        /// <summary>
        /// Builds a one-line procedure call from the provided log entry. Kept for compat.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="logEntry"></param>
        /// <param name="lineIndex"></param>
        /// <param name="handleReturnValue"></param>
        /// <returns></returns>
        public ProcedureCallCodeBuilder BuildProcedureCall(ICodeTask task, ILogEntry logEntry, int lineIndex, string handleReturnValue = "")
        {
            IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions;
            return BuildProcedureCall(task, logEntry, lineIndex, out necessaryHelperFunctions, handleReturnValue);
        }

        /// <summary>
        /// Builds a one-line procedure call from the provided log entry.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="logEntry"></param>
        /// <param name="lineIndex"></param>
        /// <param name="necessaryHelperFunctions"></param>
        /// <param name="handleReturnValue"></param>
        /// <returns></returns>
        public virtual ProcedureCallCodeBuilder BuildProcedureCall(ICodeTask task, ILogEntry logEntry, int lineIndex, out IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions, string handleReturnValue = "")
        {
            ProcedureCallCodeBuilder builder;
            // The builder is pushed as current for the duration of the call and popped when the
            // scope is disposed, even if writing throws.
            using (CreateNewScopedProcedureCallCodeBuilder(out builder))
            {
                // Devices are named from this entry alone, flattened, so a single call gets its
                // own device variables starting at index 0.
                WriteProcedureCall(task,  builder, GetNamedDevices(new HashSet<object>(FlattenAsNeeded(logEntry).SelectMany(a => AllParentContextObjectsInLogEntry(a)), ContextObjectProvider.ContextObjectComparer)), logEntry, lineIndex);
            }

            // Helper function snippets are split out for the caller to place elsewhere. The filter
            // is materialized into the remaining list before the lazy sequence could see the
            // change.
            necessaryHelperFunctions = builder.CodeSnippets.OfType<HelperFunctionCodeSnippet>();
            builder.CodeSnippets = builder.CodeSnippets.Except(necessaryHelperFunctions).ToList();
            return builder;
            
        }

        /// <summary>
        /// Writes the context out to a procedure call code builder.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="necessaryHelperFunctions">Returns the necessary helper functions for the context</param>
        /// <param name="otherNecessaryAssemblyImports"></param>
        /// <returns>A code builder with the requisite context inside of it.</returns>
        public ProcedureCallCodeBuilder SetContext(ICodeTask task, out IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
        {
            return SetContext(task, out necessaryHelperFunctions, GetNamedDevices(AllParentContextObjectsInLog(task)), otherNecessaryAssemblyImports);
        }

        /// <summary>
        /// Writes the context out to a procedure call code builder.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="necessaryHelperFunctions"></param>
        /// <param name="namedDevices"></param>
        /// <param name="otherNecessaryAssemblyImports"></param>
        /// <returns></returns>
        public ProcedureCallCodeBuilder SetContext(ICodeTask task, out IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions,
            Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
        {
            ProcedureCallCodeBuilder builder;
            using (CreateNewScopedProcedureCallCodeBuilder(out builder))
            {
                WriteContext(task, builder, namedDevices, otherNecessaryAssemblyImports);
            }
            // Same split as for a single procedure call: helper functions come back through the
            // out parameter and are removed from the returned builder.
            necessaryHelperFunctions = builder.CodeSnippets.OfType<HelperFunctionCodeSnippet>();
            builder.CodeSnippets = builder.CodeSnippets.Except(necessaryHelperFunctions).ToList();
            return builder;
        }

        /// <summary>
        /// Writes the context out to a procedure call code builder.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="namedDevices"></param>
        /// <param name="otherNecessaryAssemblyImports"></param>
        /// <returns></returns>
        public ProcedureCallCodeBuilder SetContext(ICodeTask task,
            Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
        {
            IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions;
            return SetContext(task, out necessaryHelperFunctions, namedDevices, otherNecessaryAssemblyImports);
        }

        /// <summary>
        /// Writes the closeout context out to a procedure call code builder.
        /// </summary>
        /// <param name="task"></param>
        public ProcedureCallCodeBuilder CloseoutContext(ICodeTask task)
        {
            ProcedureCallCodeBuilder builder;
            using (CreateNewScopedProcedureCallCodeBuilder(out builder))
            {
                WriteCloseoutContext(task, builder);
            }
            return builder;
        }

        #endregion 

        #region Procedure call section

        internal void WriteProcedureCalls(ProcedureCallCodeBuilder builder, ICodeTask task, Dictionary<object, string> namedDevices, int indexerOffset)
        {
            var log = FlattenAsNeeded(task.Procedure);
            for (int ii = 0; ii < log.Count(); ii++)
            {
                WriteProcedureCall(task, builder, namedDevices, log.ElementAt(ii), ii + indexerOffset);
            }
        }

        /// <summary>
        /// Writes the procedure calls in the provided log to a provided code builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="task"></param>
        /// <param name="namedDevices"></param>
        protected virtual void WriteProcedureCalls(ProcedureCallCodeBuilder builder, ICodeTask task, Dictionary<object, string> namedDevices)
        {
            WriteProcedureCalls(builder, task, namedDevices, 0);
        }

        /// <summary>
        /// Flattens the provided log entry if (per the discriminator) it ought to be flattened.
        /// </summary>
        /// <param name="structuredLogEntry"></param>
        /// <returns></returns>
        protected IEnumerable<ILogEntry> FlattenAsNeeded(ILogEntry structuredLogEntry)
        {
            // Only higher-layer entries are expanded, and only when the Flatten flag is set. With
            // FlattenWithComments the inner entries are wrapped in Begin and End region comment
            // entries.
            if (structuredLogEntry is HigherLayerLogEntry higherLayerEntry && HigherLayerBehavior.HasFlag(HigherLayerBehavior.Flatten))
            {
                List<ILogEntry> flat = new List<ILogEntry>();
                if (HigherLayerBehavior.HasFlag(HigherLayerBehavior.FlattenWithComments))
                    flat.Add(new InternalCommentLogEntry(this, $"Begin region ", higherLayerEntry));
                // Only one level is expanded here. Nested higher-layer entries stay whole and are
                // expanded when WriteProcedureCall reaches them.
                flat.AddRange(higherLayerEntry.InnerLog);
                if (HigherLayerBehavior.HasFlag(HigherLayerBehavior.FlattenWithComments))
                    flat.Add(new InternalCommentLogEntry(this, $"End region ", higherLayerEntry));
                return flat.ToArray();
            }
            // A call recorded by id gets its method from the client-side naming convention.
            if (structuredLogEntry is RecordedLogEntry recordedEntry)
                return new ILogEntry[] { recordedEntry.ToMethodInvocation(ClientSideMethodNameProvider) };
            // Every other entry is returned alone, so callers can always use SelectMany.
            return new ILogEntry[] { structuredLogEntry };
        }

        /// <summary>
        /// Flattens the provided log entries if (per the discriminator) they ought to be flattened.
        /// </summary>
        /// <param name="structuredLog"></param>
        /// <returns></returns>
        public IEnumerable<ILogEntry> FlattenAsNeeded(IEnumerable<ILogEntry> structuredLog)
        {
            return structuredLog.SelectMany(FlattenAsNeeded);
        }

        internal class InternalCommentLogEntry : ICommentLogEntry, ILogEntry
        {
            public string CommentText { get; }

            public InternalCommentLogEntry(GrafeasBase grafeas, string commentText, HigherLayerLogEntry higherLayer)
            {
                MethodInfo mi = higherLayer.Method;
                // The comment names the declaring type, method and parameter names, for example
                // "Begin region  Device.Read(address, count)". The grafeas argument is not used.
                CommentText = commentText + " " + mi.DeclaringType.Name + "." + mi.Name + "(" + string.Join(", ", mi.GetParameters().Select(a => a.Name))+ ")";
            }
        }

        /// <summary>
        /// Writes the stand-alone open if the provided variable is a stand-alone.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="parameter"></param>
        /// <param name="variableName"></param>
        /// <param name="obj"></param>
        protected virtual void WriteStandAloneContextOpen(ICodeTask task, ProcedureCallCodeBuilder builder, ParameterInfo parameter, Func<bool, string> variableName, object obj)
        {
            WriteIncludes(task, builder, obj);
        }
        /// <summary>
        /// Writes out any required imports for the provided stand-alone
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="task"></param>
        /// <param name="standAloneObject"></param>
        protected abstract void WriteIncludes(ICodeTask task, ProcedureCallCodeBuilder builder, object standAloneObject);

        /// <summary>
        /// Writes the stand-alone closeout if the provided variable is a stand-alone.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="parameter"></param>
        /// <param name="variableName"></param>
        /// <param name="obj"></param>
        protected virtual void WriteStandAloneContextCloseOut(ICodeTask task, ProcedureCallCodeBuilder builder, ParameterInfo parameter, Func<bool, string> variableName, object obj)
        {
        }

        /// <summary>
        /// Determines whether a provided parameter is a stand-alone
        /// </summary>
        /// <param name="parameterInfo"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual bool IsStandAlone(ParameterInfo parameterInfo, object obj)
        {
            var type = parameterInfo.ParameterTypeNotByRef();
            return StandAloneDiscriminator.IsStandAlone(this, type, obj) && !IsBinaryFile(type, obj);
        }

        /// <summary>
        /// Wipes the existing slate and resets the object store.
        /// This is basically a useless function at this point.
        /// </summary>
        protected void CleanSlate()
        {
            objectStore.Clear();
            standAloneModules.Clear();
            // The name lookup is replaced so numbering restarts from the bare base names.
            nonOptionalIndexedVariableNameLookup = new Dictionary<string, Dictionary<object, string>>();
        }

        /// <summary>
        /// Writes all necessary stand-alones for the provided log of procedure calls.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="task"></param>
        /// <param name="namedDevices"></param>
        protected virtual void WriteStandAlones(ProcedureCallCodeBuilder builder, ICodeTask task, Dictionary<object, string> namedDevices)
        {
            var log = FlattenAsNeeded(task.Procedure);

            //Don't even bother.
            if (StandAloneDiscriminator is TrivialStandAloneDiscriminator) return;

            for (var ii = 0; ii < log.Count(); ii++)
            {
                var entry = log.ElementAt(ii);
                if (entry is IMethodInvocationLogEntry methodInvocation && IsViable(methodInvocation, namedDevices))
                {
                    foreach (var kvp in methodInvocation.ArgumentsBefore)
                    {
                        ParameterInfo parameterInfo = kvp.Key;
                        object obj = kvp.Value;

                        if (IsStandAlone(parameterInfo, obj))
                        {
                            if (!standAloneModules.ContainsKey(obj))
                            {
                                ProcedureCallCodeBuilder standAloneBuilder;

                                using (CreateNewScopedProcedureCallCodeBuilder(out standAloneBuilder))
                                {
                                    Func<bool, string> variableName = (bool isFirstDeclaration) => MethodParameterVariableName(task, methodInvocation, parameterInfo, obj, isFirstDeclaration, ii);


                                    //Spoof the builder in question. If there actually is an initializer, we'll write the output.
                                    //Else, we'll just keep the empty builder, save the generation, and return null.
                                    var initializationBuilder = new ProcedureCallCodeBuilder(this);
                                    // The object store is swapped for an empty one while the
                                    // stand-alone is written. This keeps names and objects from
                                    // the main procedure out of the module, and the module's own
                                    // names out of the main procedure.
                                    var oldObjectStore = new Dictionary<object, string>(objectStore);
                                    objectStore = new Dictionary<object, string>();

                                    //If we wrote anything, then we did so because IsStandAlone  = true and the object hadn't been defined elsewhere.
                                    if (WriteInitializeIfNeedBe(initializationBuilder, variableName, parameterInfo, obj, ii, StandAloneIndents))
                                    {
                                        // Only the stand-alone's own entry is copied back into the
                                        // saved store. Later references in the main procedure then
                                        // resolve to the module's variable name, while everything
                                        // else the module stored is discarded when the store is
                                        // restored below.
                                        oldObjectStore[obj] = objectStore[obj];
                                        //Write out the includes first
                                        WriteStandAloneContextOpen(task, standAloneBuilder, parameterInfo, variableName, obj);

                                        //Initialize the stand-alone
                                        standAloneBuilder.CodeSnippets.AddRange(initializationBuilder.CodeSnippets);

                                        //Close it out as provided
                                        WriteStandAloneContextCloseOut(task, standAloneBuilder, parameterInfo, variableName, obj);

                                        //Build the code object
                                        CodeModule module = new CodeModule($"{task.Name}{parameterInfo.Name}{ii}", IncludeFileExtension, standAloneBuilder);

                                        //Stick it in the builder
                                        WriteIncludeStandAloneModule(builder, task, module, () =>
                                        {
                                            // The name is read lazily from the restored store at
                                            // the time the include is written. It refers to the
                                            // entry copied back above.
                                            return objectStore[obj];
                                        }, parameterInfo.ParameterTypeNotByRef(), obj);

                                        //Store the object and the module.

                                        standAloneModules.Add(obj, module);
                                    }
                                    // The store is restored whether or not anything was written. A
                                    // failed or empty initialization leaves the caller's store
                                    // exactly as it was.
                                    objectStore = oldObjectStore;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes an include for a stand-alone module.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="task"></param>
        /// <param name="module"></param>
        /// <param name="standAloneVariableName"></param>
        /// <param name="parameterType"></param>
        /// <param name="obj"></param>
        protected abstract void WriteIncludeStandAloneModule(ProcedureCallCodeBuilder builder, ICodeTask task, CodeModule module, Func<string> standAloneVariableName, Type parameterType, object obj);

        /// <summary>
        /// Retrieves the parameters that are passed in a function call for the provided method.
        /// </summary>
        /// <param name="methodInfo"></param>
        /// <returns></returns>
        public virtual IEnumerable<ParameterInfo> GetInParametersForFunctionCall(MethodInfo methodInfo)
        {
            return methodInfo.GetParameters();
        }

        /// <summary>
        /// Builds the method signature (the passed arguments) for a method invocation, initializing arguments as needed.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="builder"></param>
        /// <param name="logEntry"></param>
        /// <param name="indexer"></param>
        /// <returns></returns>
        protected virtual IEnumerable<string> MethodSignature(ICodeTask task, ProcedureCallCodeBuilder builder, IMethodInvocationLogEntry logEntry, int indexer)
        {
            return GetInParametersForFunctionCall(logEntry.Method).Select(parameterInfo =>
            {
                var obj = logEntry.ArgumentsBefore[parameterInfo];
                Func<bool, string> variableName = (bool isFirstDeclaration) => MethodParameterVariableName(task, logEntry, parameterInfo, obj, isFirstDeclaration, indexer);
                WriteInitializeIfNeedBe(builder, variableName, parameterInfo, obj, indexer, startingIndent);
                return PassToMethod(variableName, parameterInfo, obj, indexer, startingIndent);
            }).Where(s => !string.IsNullOrWhiteSpace(s));
        }

        /// <summary>
        /// Writes a single log entry out to the provided builder.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="builder"></param>
        /// <param name="namedDevices"></param>
        /// <param name="logEntry"></param>
        /// <param name="indexer"></param>
        protected virtual void WriteProcedureCall(ICodeTask task, ProcedureCallCodeBuilder builder, Dictionary<object, string> namedDevices, ILogEntry logEntry, int indexer)
        {
            // Await, print, comment and sleep entries are each turned into one snippet and return
            // at once. Their order here decides which kind wins for an entry that implements
            // several interfaces.
            if (logEntry is IAwaitInputLogEntry awaitInputEntry)
            {
                var awaitText = AwaitInput(awaitInputEntry.CommentText);
                builder.AddCodeSnippet(new CodeSnippet(awaitText, CodeSnippetType.AwaitInput, startingIndent, true, awaitInputEntry.CommentText));
                return;
            }

            if (logEntry is IPrintLogEntry printEntry)
            {
                var printText = Print(printEntry.CommentText);
                builder.AddCodeSnippet(new CodeSnippet(printText, CodeSnippetType.Print, startingIndent, true, printEntry.CommentText));
                return;
            }

            if (logEntry is ICommentLogEntry commentEntry)
            {
                var commentText = Comment(commentEntry.CommentText);
                builder.AddCodeSnippet(new CodeSnippet(commentText, CodeSnippetType.Comment, startingIndent, true, commentEntry.CommentText));
                return;
            }

            if (logEntry is ISleepLogEntry sleepEntry)
            {
                var sleepText = Sleep(sleepEntry.SleepTime_s);
                builder.AddCodeSnippet(new CodeSnippet(sleepText, CodeSnippetType.Sleep, startingIndent, true, $"Sleep for {sleepEntry.SleepTime_s} seconds"));
                return;
            }

            if (logEntry is HigherLayerLogEntry && HigherLayerBehavior.HasFlag(HigherLayerBehavior.Flatten))
            {
                // A nested higher-layer entry is written through a throwaway task with an empty
                // name. The current indexer is passed as the offset so inner calls continue the
                // numbering.
                WriteProcedureCalls(builder, new CodeTask("", FlattenAsNeeded(logEntry).ToList()), namedDevices, indexer);
                return;
            }

            if (logEntry is IMethodInvocationLogEntry methodInvocation)
            {
                if (IsViable(methodInvocation, namedDevices))
                {
                    // The signature is built before the invocation snippet because building it
                    // adds any needed initializations to the builder first, so declarations come
                    // before the call.
                    var methodSignature = MethodSignature(task, builder, methodInvocation, indexer);
                    var invocationSnippet = MethodInvocation(task, methodInvocation, namedDevices, methodSignature.ToArray(), indexer);
                    builder.AddCodeSnippet(invocationSnippet);

                    for (int ii = 0; ii < methodInvocation.ArgumentsBefore.Count; ii++)
                    {
                        var parameterInfo = methodInvocation.ArgumentsBefore.ElementAt(ii).Key;
                        var parameterBefore = methodInvocation.ArgumentsBefore.ElementAt(ii).Value;
                        // ArgumentsAfter is read by position, so it must list parameters in the
                        // same order as ArgumentsBefore.
                        var parameterAfter = methodInvocation.ArgumentsAfter.ElementAt(ii).Value;

                        // A readback is written only when the getter discriminator flags the
                        // parameter and the parameter was actually written by the call. The value
                        // shown is the one captured after the call.
                        if (GetterDiscriminator.IsGetter(methodInvocation.Method, parameterInfo) && MethodParameterIsAssignedTo(parameterInfo, parameterAfter))
                        {
                            Func<bool, string> variableName = (bool isFirstDeclaration) => MethodParameterVariableName(task, methodInvocation, parameterInfo, parameterBefore, isFirstDeclaration, indexer);
                            switch (GetterReadbackMode)
                            {
                                case GetterReadbackMode.Comment:
                                    WriteComment(builder, variableName, parameterInfo.ParameterTypeNotByRef(), parameterAfter, indexer, startingIndent);
                                    break;
                                case GetterReadbackMode.Print:
                                    WritePrintF(task, builder, methodInvocation, variableName, parameterInfo, parameterAfter, indexer, startingIndent);
                                    break;
                            }
                        }
                    }
                    return;
                }
                // A non-viable invocation becomes a plain comment instead of code. Other unknown
                // entry types are written as nothing.
                builder.AddCodeSnippet(new PlainTextCommentCodeSnippet("Failed to generate method invocation for " + methodInvocation.Method.Name + " with unknown context.", false, 0, true));
            }
        }

        /// <summary>
        /// Determines whether the provided method parameter gets assigned to by the method call.
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual bool MethodParameterIsAssignedTo(ParameterInfo paramInfo, object obj)
        {
            // Return values, C# ref and out parameters always count as written. An explicit in
            // parameter never does.
            if (paramInfo.IsRetval || IsCsRefParameter(paramInfo) || ParameterDirectionProvider.IsOutParameter(paramInfo)) return true;
            if (ParameterDirectionProvider.IsInParameter(paramInfo)) return false;
            var type = paramInfo.ParameterTypeNotByRef();
            // Otherwise only a non-null reference struct or any array counts as written, because
            // the callee can change their contents in place.
            return (IsStruct(type, obj) && obj != null) || type.IsArray;
        }

        /// <summary>
        /// Determines whether a method invocation can be written out. By default, all can.
        /// </summary>
        /// <param name="methodInvocation"></param>
        /// <param name="namedDevices"></param>
        /// <returns></returns>
        protected virtual bool IsViable(IMethodInvocationLogEntry methodInvocation, Dictionary<object, string> namedDevices)
        {
            return true;
        }

        /// <summary>
        /// Writes a read-back value out as a comment.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="variableName"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="indexer"></param>
        /// <param name="indents"></param>
        protected virtual void WriteComment(ProcedureCallCodeBuilder builder, Func<bool, string> variableName, Type type, object obj, int indexer, int indents)
        {
            var commentBuilder = new StringBuilder();
            // The readback starts with a newline, which the split drops as a blank line. It quotes
            // the variable's existing name, since false asks for a reference rather than a
            // declaration.
            commentBuilder.Append(Environment.NewLine + "'" + variableName(false) + "' read back as ");
            WriteCommentRecursive(commentBuilder, variableName, type, obj, indexer, indents);
            var comment = commentBuilder.ToString();
            // The text is split on '\n' and each non-blank line becomes its own commented,
            // indented line. A multi-line struct readback therefore stays valid as a sequence of
            // comments. Stray '\r' from Environment.NewLine is trimmed off.
            comment = comment.Split('\n')
                .Where(str => !string.IsNullOrWhiteSpace(str))
                .Select(str => Environment.NewLine + Indenter.Indent(indents) + CommentPrefix + str.Trim('\r') + CommentSuffix)
                .Aggregate((a, b) => a + b);
            // Indentation is already inside the text, so the snippet itself gets zero indents.
            builder.AddCodeSnippet(new CodeSnippet(comment, CodeSnippetType.Comment, 0, true));
        }

        /// <summary>
        /// Writes a human-readable representation of the provided value, recursing into structs.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="variableName"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="indexer"></param>
        /// <param name="indents"></param>
        protected virtual void WriteCommentRecursive(StringBuilder builder, Func<bool, string> variableName, Type type, object obj, int indexer, int indents)
        {
            // Struct fields are written recursively, one per line at one deeper indent, each named
            // after its field. Anything that is not a struct falls back to the human-readable
            // value.
            if (obj != null && IsStruct(type, obj))
            {
                builder.Append(StructOpener(type, obj));
                foreach (var field in StructFieldProvider.FieldEnumerator(type))
                {
                    builder.Append(Environment.NewLine + Indenter.Indent(indents));
                    WriteCommentRecursive(builder, (bool isFirstDeclaration) => StructFieldVariableName(variableName, field.GetValue(obj), field), field.FieldType, field.GetValue(obj), indexer, indents + 1);
                    builder.Append(", ");
                }
                builder.Append(StructCloser(indents));
                return;
            }
            builder.Append(ToHumanReadable(type, variableName, obj, indexer, indents));
        }

        /// <summary>
        /// Provides a human-readable representation of the provided value.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <param name="obj"></param>
        /// <param name="indexer"></param>
        /// <param name="indents"></param>
        /// <returns></returns>
        protected virtual string ToHumanReadable(Type type, Func<bool, string> variableName, object obj, int indexer, int indents)
        {
            return ToExplicitValue(type, variableName, obj, indexer, indents, PassToArrayHumanReadable);
        }

        /// <summary>
        /// Constructs the actual method call for a given method invocation
        /// </summary>
        /// <param name="task"></param>
        /// <param name="logEntry"></param>
        /// <param name="namedDevices">Storage for named devices</param>
        /// <param name="methodSignature">method signature, i.e. inputs</param>
        /// <param name="indexer">method indexer, for all-caps function naming purposes</param>
        /// <returns></returns>
        protected abstract MethodInvocationCodeSnippet MethodInvocation(ICodeTask task, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices, string[] methodSignature, int indexer);

        /// <summary>
        /// Provides an environment-specific method to print a given string.
        /// </summary>
        /// <param name="printText"></param>
        /// <returns></returns>
        protected abstract string Print(string printText);

        /// <summary>
        /// Provides an environment-specific method to pause execution with a given string.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        protected abstract string AwaitInput(string text);

        /// <summary>
        /// Provides an environment-specific method to write a method parameter out to the provided builder
        /// in printable format if applicable
        /// </summary>
        /// <param name="task"></param>
        /// <param name="builder"></param>
        /// <param name="logEntry"></param>
        /// <param name="variableName"></param>
        /// <param name="parameter"></param>
        /// <param name="obj"></param>
        /// <param name="indexer"></param>
        /// <param name="indents">Number of indents before writing out the PrintF</param>
        protected abstract void WritePrintF(ICodeTask task, ProcedureCallCodeBuilder builder, IMethodInvocationLogEntry logEntry, Func<bool, string> variableName, ParameterInfo parameter, object obj, int indexer, int indents);
        #endregion

        #region Type discrimination

        /// <summary>
        /// Determines whether the provided type is an array.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual bool IsArray(Type type, object obj)
        {
            // By-ref types are unwrapped so that a ref array parameter is still seen as an array.
            if (type.IsByRef) type = type.GetElementType();
            return type.IsArray;
        }

        /// <summary>
        /// Retrieves the shape of the provided array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public virtual ArrayShapes GetArrayShape(Array array, Type elementType)
        {
            return ArrayShapeDiscriminator.GetArrayShape(array, elementType);
        }

        /// <summary>
        /// Determines whether the provided type is a primitive or an enum.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual bool IsPrimitive(Type type, object obj)
        {
            if (type.IsByRef) type = type.GetElementType();
            return type.IsPrimitive || type.IsEnum;
        }

        /// <summary>
        /// Determines whether the provided parameter is a C# ref parameter.
        /// </summary>
        /// <param name="parameterInfo"></param>
        /// <returns></returns>
        protected virtual bool IsCsRefParameter(ParameterInfo parameterInfo)
        {
            // A by-ref parameter counts as ref only when it is not marked in, so in-marked by-ref
            // parameters are treated as inputs.
            return parameterInfo.ParameterType.IsByRef && !ParameterDirectionProvider.IsInParameter(parameterInfo);
        }

        /// <summary>
        /// Determines whether the provided array is null, empty or all zeroes.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public virtual bool IsTrivialArray(Array array)
        {
            return baseIsTrivialArray(array);
        }

        /// <summary>
        /// Default implementation for determining whether an array is trivial.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        protected bool baseIsTrivialArray(Array array)
        {
            // Null, empty and all-zero arrays count as trivial and are written succinctly instead
            // of element by element.
            if (array == null) return true;
            if (array.Length == 0) return true;
            if (array.AllElements().ToList().TrueForAll(e => e.IsZero())) return true;
            return false;
        }

        protected bool VerticalArrayElementRequiresPriorInitialization(Type type, object obj)
        {
            return PriorInitializationDiscriminator.VerticalArrayElementRequiresPriorInitialization(type, obj);
        }

        protected bool HorizontalArrayElementRequiresPriorInitialization(Type type, object obj)
        {
            return PriorInitializationDiscriminator.HorizontalArrayElementRequiresPriorInitialization(type, obj);
        }

        protected bool StructFieldRequiresPriorInitialization(FieldInfo fieldInfo, object obj)
        {
            return PriorInitializationDiscriminator.StructFieldRequiresPriorInitialization(fieldInfo, obj);
        }

        protected bool MethodParameterRequiresPriorInitialization(ParameterInfo paramInfo, object obj)
        {
            return PriorInitializationDiscriminator.MethodParameterRequiresPriorInitialization(paramInfo, obj);
        }

        /// <summary>
        /// Determines whether the provided type is a struct (a class that is neither an array nor a string).
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual bool IsStruct(Type type, object obj)
        {
            if (type.IsByRef) type = type.GetElementType();
            // Strings are excluded by value, not by type, so a null string-typed value still
            // counts as a struct here.
            return type.IsClass && !IsArray(type, obj) && !(obj is string);
        }

        /// <summary>
        /// Determines whether the provided object should be passed as a binary file.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual bool IsBinaryFile(Type type, object obj)
        {
            return BinaryFileDiscriminator.IsBinaryFile(this, type, obj);
        }

        #endregion

        #region Variable naming

        /// <summary>
        /// Looks up (or hands out) a unique variable name for the provided object.
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="obj"></param>
        /// <param name="isFirstDeclaration"></param>
        /// <returns></returns>
        protected virtual string VariableNameLookup(string variableName, object obj, bool isFirstDeclaration)
        {
            // Once a base name has been handed out, later requests for it get numbered names.
            // Example: the first object declared as "buf" keeps "buf". A second first declaration
            // becomes "buf_2", and a third becomes "buf_3", because the count includes the
            // original entry.
            if (nonOptionalIndexedVariableNameLookup.TryGetValue(variableName, out var namesByObject))
            {
                // A first declaration always gets a fresh suffix, even for an object already
                // named, so a redeclaration never reuses an existing variable. A name requested
                // for an object not yet seen is numbered too.
                if (isFirstDeclaration || !namesByObject.ContainsKey(obj))
                {
                    // The suffix comes from the number of names recorded under this base name,
                    // not from the indexer. Names therefore depend on the order in which
                    // declarations happen.
                    variableName = $"{variableName}_{namesByObject.Count + 1}";
                    if (namesByObject.TryGetValue(obj, out var previousName)) namesByObject[new object()] = previousName;
                    namesByObject[obj] = variableName;
                }
                else
                {
                    // A non-first request for a known object returns the name it was given, so
                    // references match the declaration.
                    return namesByObject[obj];
                }
            }
            else if (obj != null && isFirstDeclaration)
            {
                nonOptionalIndexedVariableNameLookup[variableName] = new Dictionary<object, string>() { { obj, variableName } };
            }
            return variableName;
        }

        protected virtual string MethodParameterVariableName(ICodeTask task, IMethodInvocationLogEntry logEntry, ParameterInfo parameter, object obj, bool isFirstDeclaration, int indexer)
        {
            // With ReuseObjects an object already stored keeps its stored name, whichever
            // parameter or call refers to it.
            if (ReuseObjects && obj != null && objectStore.TryGetValue(obj, out var storedName)) return storedName;
            return VariableNameLookup(variableNameProvider.MethodParameterVariableName(task, logEntry, parameter, obj, indexer), obj, isFirstDeclaration);
        }

        protected virtual string IndexedName(Func<bool, string> variableName, object obj, int indexer)
        {
            if (ReuseObjects && obj != null && objectStore.TryGetValue(obj, out var storedName)) return storedName;
            // Element names are the array name plus the flat element index, for example "buf_4".
            // They never count as first declarations.
            return VariableNameLookup($"{variableName(false)}_{indexer}", obj, false);
        }

        protected virtual string StructFieldVariableName(Func<bool, string> variableName, object obj, FieldInfo fieldInfo)
        {
            if (ReuseObjects && obj != null && objectStore.TryGetValue(obj, out var storedName)) return storedName;
            return VariableNameLookup(variableName(false) + "_" + FieldInfoName(fieldInfo), obj, false);
        }

        protected virtual string SuccinctInitializerValueName(Func<bool, string> variableName, object obj)
        {
            if (ReuseObjects && obj != null && objectStore.TryGetValue(obj, out var storedName)) return storedName;
            // The shared default of a vertical array is named with a "_val" suffix after the array
            // name.
            return VariableNameLookup(variableName(false) + "_val", obj, false);
        }

        #endregion

        #region Explicit values

        /// <summary>
        /// Provides behavior for writing a string literal
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        protected virtual string StringLiteralToExplicitValue(string str)
        {
            // The text is quoted as-is, with no escaping of quotes or backslashes inside it.
            return "\"" + str + "\"";
        }

        /// <summary>
        /// Writes out the provided object as an explicit value.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <param name="obj"></param>
        /// <param name="indexer"></param>
        /// <param name="indents"></param>
        /// <param name="passToArray">How array elements are passed to the array</param>
        /// <returns></returns>
        protected virtual string ToExplicitValue(Type type, Func<bool, string> variableName, object obj, int indexer, int indents, Func<Func<bool, string>, Type, object, int, int, string> passToArray)
        {
            if (type.IsByRef) type = type.GetElementType();

            // Null is checked first because the type tests below need an instance, for example to
            // tell a string from a struct.
            if (obj == null) return Null(type, obj);

            if (obj is string str) return StringLiteralToExplicitValue(str);

            // A byte buffer that the string discriminator takes for text is written as text.
            if (IsString(obj)) return PrimitiveToExplicitValue(type, obj);

            // Arrays are checked before structs because array types are classes and would
            // otherwise match IsStruct. IsStruct excludes them too.
            if (IsArray(type, obj))
            {
                var array = obj as Array;
                if (array != null && IsTrivialArray(array))
                {
                    // A trivial array is written succinctly. The default is null for reference
                    // elements and 0 otherwise, but a non-empty array uses its first element,
                    // which after the triviality check is a zero or null value of the real element
                    // type.
                    object defaultValue = null;
                    if (!type.GetElementType().IsClass) defaultValue = 0;
                    // Enumerable.Repeat builds an all-zero index of the array's rank, so for a 2x3
                    // array this reads element (0,0).
                    if (array.Length > 0) defaultValue = array.GetValue(Enumerable.Repeat(0, array.Rank).ToArray());
                    return SuccinctArrayInitializer(array, type.GetElementType(), defaultValue, (bool isFirstDeclaration) => "");
                }
                var arrayBuilder = new StringBuilder();
                ArrayBuilder(arrayBuilder, variableName, type.GetElementType(), array, indexer, indents, passToArray);
                return arrayBuilder.ToString();
            }

            if (IsStruct(type, obj))
            {
                var structBuilder = new StringBuilder();
                StructBuilder(structBuilder, variableName, type, obj, indexer, indents);
                return structBuilder.ToString();
            }

            // The enum provider is used only when it reports that it can handle this type.
            // Otherwise the enum falls through to the primitive writer.
            if (type.IsEnum && EnumValueProvider != null && EnumValueProvider.CanHandle(type, obj, GetType()))
                return EnumValueProvider.EnumToExplicitValue(type, obj, TypeName);

            return PrimitiveToExplicitValue(type, obj);
        }

        /// <summary>
        /// Writes out a flags enum value as the combination of its named values.
        /// </summary>
        /// <param name="enumMask"></param>
        /// <returns></returns>
        protected virtual string Maskable(object enumMask)
        {
            // Writes an enum value as named members. Example: for flags A=1, B=2, C=4, a value of
            // 3 has no exact name, so it becomes "A | B". A value of 2 matches B exactly, and 0
            // matches only the names whose value is 0.
            var names = Enum.GetNames(enumMask.GetType());
            var matchingNames = new List<string>();
            // The value is unboxed as int, so this path expects an enum whose underlying type is
            // int.
            if ((int)enumMask == 0)
            {
                matchingNames.AddRange(names.Where(name => (int)Enum.Parse(enumMask.GetType(), name) == 0));
            }
            else
            {
                Func<string, int> getVal = s => (int)Enum.Parse(enumMask.GetType(), s);
                matchingNames.AddRange(names.Where(name => getVal(name) == (int)enumMask));
                // Decomposing into flags happens only when no single name matches exactly.
                // Zero-valued names are excluded, since they are contained in every mask.
                if (!matchingNames.Any())
                {
                    matchingNames.AddRange(names.Where(name =>
                    {
                        var value = getVal(name);
                        return value != 0 && (value & (int)enumMask) == value;
                    }));
                }
            }
            return string.Join(" | ", matchingNames.Select(name => EnumFromTypeAndName(enumMask.GetType(), name)));
        }

        protected virtual string PassToMethod(Func<bool, string> variableName, ParameterInfo paramInfo, object obj, int indexer, int indents)
        {
            var prefix = PassToMethodPrefix(paramInfo, obj);
            // A value that needs prior initialization is passed by its variable name. Anything
            // else is written inline.
            if (MethodParameterRequiresPriorInitialization(paramInfo, obj)) return prefix + variableName(false);
            return prefix + ToExplicitValue(paramInfo.ParameterTypeNotByRef(), variableName, obj, indexer, indents, PassToHorizontalArray);
        }

        protected virtual string PassToStruct(Func<bool, string> variableName, FieldInfo fieldInfo, object obj, int indexer, int indents)
        {
            Func<bool, string> fieldVariableName = (bool isFirstDeclaration) => StructFieldVariableName(variableName, obj, fieldInfo);
            var prefix = PassToStructPrefix(fieldInfo, obj);
            // The field's own name is derived from the struct name plus the field name.
            if (StructFieldRequiresPriorInitialization(fieldInfo, obj)) return prefix + fieldVariableName(false);
            return prefix + ToExplicitValue(fieldInfo.FieldType, fieldVariableName, obj, indexer, indents, PassToHorizontalArray);
        }

        protected virtual string PassToHorizontalArray(Func<bool, string> variableName, Type type, object obj, int indexer, int indents)
        {
            if (HorizontalArrayElementRequiresPriorInitialization(type, obj)) return variableName(false);
            return ToExplicitValue(type, variableName, obj, indexer, indents, PassToHorizontalArray);
        }

        protected virtual string PassToVerticalArray(Func<bool, string> variableName, Type type, object obj, int indexer, int indents)
        {
            if (VerticalArrayElementRequiresPriorInitialization(type, obj)) return variableName(false);
            return ToExplicitValue(type, variableName, obj, indexer, indents, PassToVerticalArray);
        }

        protected virtual string PassToArrayHumanReadable(Func<bool, string> variableName, Type type, object obj, int indexer, int indents)
        {
            // Readbacks pass array elements the same way as a horizontal initializer, so elements
            // with their own variables appear by name.
            return PassToHorizontalArray(variableName, type, obj, indexer, indents);
        }

        #endregion

        #region Initialization

        protected virtual void WriteInitializeIfNeedBe(ProcedureCallCodeBuilder builder, Func<bool, string> variableName, FieldInfo fieldInfo, object obj, int indexer, int indents)
        {
            var requiresInitialization = StructFieldRequiresPriorInitialization(fieldInfo, obj);
            WriteInitializeIfNeedBe(builder, variableName, fieldInfo.FieldType, obj, requiresInitialization, indexer, indents);
        }

        protected virtual bool WriteInitializeIfNeedBe(ProcedureCallCodeBuilder builder, Func<bool, string> variableName, ParameterInfo paramInfo, object obj, int indexer, int indents)
        {
            var requiresInitialization = MethodParameterRequiresPriorInitialization(paramInfo, obj);
            WriteInitializeIfNeedBe(builder, variableName, paramInfo.ParameterTypeNotByRef(), obj, requiresInitialization, indexer, indents);
            // Returns whether initialization was required, not whether anything was written.
            // WriteStandAlones relies on this to decide whether to build a module.
            return requiresInitialization;
        }

        /// <summary>
        /// Writes out the initialization of the provided object, along with anything it contains, if it requires prior initialization.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="variableName"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="requiresInitialization"></param>
        /// <param name="indexer"></param>
        /// <param name="indents"></param>
        public virtual void WriteInitializeIfNeedBe(ProcedureCallCodeBuilder builder, Func<bool, string> variableName, Type type, object obj, bool requiresInitialization, int indexer, int indents)
        {
            // Central initializer. It decides whether obj needs its own variable before use, first
            // writes any nested values that need one, and then writes the declaration. It recurses
            // into array elements and struct fields.
            if (type.IsByRef) type = type.GetElementType();

            var isNull = obj == null;
            var isStandAloneModule = !isNull && standAloneModules.ContainsKey(obj);
            // An object already written to a stand-alone module is not a first declaration here,
            // because its variable is declared in that module.
            var isFirstDeclaration = isNull || !isStandAloneModule;

            if (!isNull)
            {
                // With ReuseObjects an object already in the store is never declared twice.
                // Without it, only objects owned by a stand-alone module skip redeclaration.
                if (ReuseObjects && TryGetValue(obj, out _)) return;
                if (isStandAloneModule && TryGetValue(obj, out _)) return;
                if (requiresInitialization)
                {
                    // The name is stored before the nested writes so that any later reference to
                    // the same object resolves to this variable. isFirstDeclaration then turns
                    // false so the declaration below looks up the name just recorded instead of
                    // getting a new suffix.
                    objectStore[obj] = variableName(isFirstDeclaration);
                    isFirstDeclaration = false;
                }
            }

            // The declaration is built lazily. Nested initializations written first can then claim
            // their names before this variable's declaration text is produced.
            Func<string> declaration = () => VariableDeclaration(variableName(isFirstDeclaration), type, obj, indents);

            if (obj == null)
            {
                if (requiresInitialization)
                {
                    var assignment = declaration() + " = " + Null(type, obj) + LineSuffix();
                    builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, assignment, 0, true, null, null));
                }
            }
            else if (obj is string || IsString(obj))
            {
                if (requiresInitialization)
                {
                    var assignment = declaration() + " = " + ToExplicitValue(type, variableName, obj, indexer, indents, PassToHorizontalArray) + LineSuffix();
                    builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, assignment, 0, true, null, null));
                }
            }
            else if (IsBinaryFile(type, obj))
            {
                // A binary file is written once. The BinaryFile module registered below makes a
                // later encounter of the same array skip this branch.
                if (requiresInitialization && !standAloneModules.ContainsKey(obj))
                {
                    var binaryArray = obj as Array;
                    var assignment = declaration() + BinaryFileInitializer(binaryArray) + LineSuffix();
                    builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, assignment, 0, true, null, null));
                    var binaryVariableName = variableName(false);
                    // The file name is the variable name plus ".bin", and the read is told the
                    // array length so the generated code reads exactly that many elements.
                    WriteReadBinaryFile(builder, binaryVariableName, binaryVariableName + ".bin", binaryArray.Length, indents);
                    standAloneModules.Add(obj, new BinaryFile(binaryVariableName, obj as byte[]));
                }
            }
            else if (IsArray(type, obj) && obj is Array array)
            {
                var elementType = type.GetElementType();
                var elementIndex = 0;
                var arrayShape = GetArrayShape(array, elementType);

                if (requiresInitialization)
                {
                    // The vertical shape declares the whole array filled with one default element
                    // and then assigns only the elements that differ.
                    if (arrayShape != default(ArrayShapes) && arrayShape == ArrayShapes.Vertical)
                    {
                        var succinctInitialized = ArrayShapeDiscriminator.DefaultElementForVerticalArray(array, elementType);
                        Func<string> succinctName = () => SuccinctInitializerValueName(variableName, succinctInitialized);
                        // The shared default element gets its own variable only if a horizontal
                        // element of that type would need one. Otherwise the initializer inlines
                        // it, and the name callback returns "".
                        var wasInitialized = HorizontalArrayElementRequiresPriorInitialization(elementType, succinctInitialized);
                        WriteInitializeIfNeedBe(builder, (bool isFirst) => succinctName(), elementType, succinctInitialized, wasInitialized, indexer, indents);

                        var assignment = declaration() + " = " + SuccinctArrayInitializer(array, elementType, succinctInitialized, (bool isFirst) => wasInitialized ? succinctName() : "") + LineSuffix();
                        builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, assignment, 0, true, null, null));

                        foreach (var indices in array.AllIndices())
                        {
                            var element = array.GetValue(indices);
                            // A null element is skipped only when the default is null as well. A
                            // non-null element equal to the default is skipped by the check below.
                            if (element != null || succinctInitialized != null)
                            {
                                if (succinctInitialized == null || !succinctInitialized.Equals(element))
                                {
                                    var elementRequiresInitialization = VerticalArrayElementRequiresPriorInitialization(elementType, element);
                                    var elementIndexCopy = elementIndex;
                                    Func<bool, string> elementVariableName = (bool isFirst) => IndexedName(variableName, element, elementIndexCopy);
                                    WriteInitializeIfNeedBe(builder, elementVariableName, elementType, element, elementRequiresInitialization, elementIndex, indents);
                                    // Each differing element gets an assignment by index, using
                                    // vertical passing. Its indent is fixed at 1 for nested values
                                    // rather than the outer indent.
                                    var elementAssignment = Indenter.Indent(indents) + variableName(false) + ArrayDereference(indices) + " = " + PassToVerticalArray(elementVariableName, elementType, element, elementIndex, 1) + LineSuffix();
                                    builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, elementAssignment, 0, true, null, null));
                                }
                            }
                            // elementIndex counts every visited element, skipped or not, so names
                            // match the element's flat position.
                            elementIndex++;
                        }
                    }
                    else
                    {
                        // Horizontal arrays first declare any elements that need their own
                        // variables and then write one literal initializer that refers to them.
                        foreach (var element in array)
                        {
                            var elementRequiresInitialization = HorizontalArrayElementRequiresPriorInitialization(elementType, element);
                            var elementIndexCopy = elementIndex;
                            WriteInitializeIfNeedBe(builder, (bool isFirst) => IndexedName(variableName, element, elementIndexCopy), elementType, element, elementRequiresInitialization, elementIndex++, indents);
                        }

                        var arrayInitializer = new StringBuilder();
                        arrayInitializer.Append(declaration() + " = ");
                        ArrayBuilder(arrayInitializer, variableName, elementType, array, indexer, indents, PassToHorizontalArray);
                        arrayInitializer.AppendLine(LineSuffix());
                        builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, arrayInitializer.ToString(), 0, true, null, null));
                    }
                }
                else
                {
                    // Even when the array itself is passed inline, elements that need prior
                    // initialization must be declared before the call.
                    foreach (var element in array)
                    {
                        var elementRequiresInitialization = ArrayShapes.Vertical == arrayShape
                            ? VerticalArrayElementRequiresPriorInitialization(elementType, element)
                            : HorizontalArrayElementRequiresPriorInitialization(elementType, element);
                        var elementIndexCopy = elementIndex;
                        WriteInitializeIfNeedBe(builder, (bool isFirst) => IndexedName(variableName, element, elementIndexCopy), elementType, element, elementRequiresInitialization, elementIndex++, indents);
                    }
                }
            }
            else if (IsStruct(type, obj))
            {
                // Fields are initialized before the struct so that its initializer can refer to
                // field variables.
                foreach (var fieldInfo in StructFieldProvider.FieldEnumerator(obj))
                {
                    WriteInitializeIfNeedBe(builder, (bool isFirst) => StructFieldVariableName(variableName, fieldInfo.GetValue(obj), fieldInfo), fieldInfo, fieldInfo.GetValue(obj), indexer, indents);
                }
                if (requiresInitialization)
                {
                    var structInitializer = new StringBuilder();
                    structInitializer.Append(declaration() + " = ");
                    StructBuilder(structInitializer, variableName, type, obj, indexer, indents);
                    structInitializer.AppendLine(LineSuffix());
                    builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, structInitializer.ToString(), 0, true, null, null));
                }
            }
            else if (IsPrimitive(type, obj))
            {
                if (requiresInitialization)
                {
                    var assignment = declaration() + " = " + PrimitiveToExplicitValue(type, obj) + LineSuffix();
                    builder.AddCodeSnippet(new VariableAssignmentCodeSnippet(type, assignment, 0, true, null, null));
                }
            }
            else if (requiresInitialization)
            {
                // Reached only for a type that is not null, string, binary file, array, struct or
                // primitive and still demands prior initialization. Generation stops rather than
                // emitting a use of an undeclared variable.
                throw new Exception($"Determined that {obj} of type {type.FullName} required prior initialization, but no initialization strategy was found.");
            }
        }

        /// <summary>
        /// Provides behavior for declaring a variable
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="indents"></param>
        /// <returns></returns>
        protected virtual string VariableDeclaration(string variableName, Type type, object obj, int indents)
        {
            // The declaration joins indent, type, name and brackets with no separators, so the
            // language-specific parts supply any spacing.
            return Indenter.Indent(indents) + TypeDeclaration(type, obj) + variableName + DeclaringBrackets(type, obj);
        }

        /// <summary>
        /// Writes out the initializer for a struct and its fields.
        /// </summary>
        protected virtual void StructBuilder(StringBuilder builder, Func<bool, string> variableName, Type type, object obj, int indexer, int indents)
        {
            // Fields are joined with ", " between the opener and closer, each written one indent
            // deeper than the struct.
            StructBuilder(builder, StructOpener(type, obj) ?? "", StructFieldProvider.FieldEnumerator(obj).ToList().Select(fieldInfo =>
            {
                var fieldValue = PassToStruct(variableName, fieldInfo, fieldInfo.GetValue(obj), indexer, indents + 1);
                return FieldInitializer(FieldInfoName(fieldInfo), fieldValue);
            }).ToArray(), StructCloser(indents));
        }

        /// <summary>
        /// Joins the provided field initializers between the prefix and suffix.
        /// </summary>
        protected virtual void StructBuilder(StringBuilder builder, string prefix, string[] passToStruct, string suffix)
        {
            builder.Append(prefix + string.Join(", ", passToStruct) + suffix);
        }

        /// <summary>
        /// Joins the provided elements, breaking lines once the provided line length is reached.
        /// </summary>
        /// <param name="lineLength"></param>
        /// <param name="prefix"></param>
        /// <param name="elements"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        protected virtual string Breakup(int lineLength, string prefix, string[] elements, string suffix)
        {
            // With no elements, only the prefix and suffix are written.
            if (elements.Length == 0) return prefix + suffix;

            var result = new StringBuilder(prefix);
            // If even the first element would overflow, it starts on a new line under the prefix,
            // aligned by spaces equal to the prefix length.
            if (prefix.Length + elements[0].Length > lineLength)
            {
                result.AppendLine();
                result.Append(new string(' ', prefix.Length));
            }

            var currentLength = prefix.Length;
            for (var ii = 0; ii < elements.Length; ii++)
            {
                var element = elements[ii];
                var isLast = ii == elements.Length - 1;
                result.Append(element + (isLast ? "" : ", "));
                // The running length counts element text but not the ", " separators, so a line
                // can exceed lineLength by the separators.
                currentLength += element.Length;
                // A break is never placed after the last element, so the suffix always follows it
                // on the same line.
                if (!isLast && currentLength >= lineLength)
                {
                    result.AppendLine();
                    result.Append(new string(' ', prefix.Length));
                    currentLength = prefix.Length;
                }
            }
            result.Append(suffix);
            return result.ToString();
        }

        /// <summary>
        /// Provides behavior for deferencing an array by integer indices
        /// </summary>
        /// <param name="indices"></param>
        /// <returns></returns>
        protected virtual string ArrayDereference(params int[] indices)
        {
            return ArrayDereference(indices.Select(i => i.ToString()).ToArray());
        }

        /// <summary>
        /// Default implementation for writing out an array initializer of any rank.
        /// </summary>
        protected void baseArrayBuilder(StringBuilder builder, Func<bool, string> variableName, Type elementType, Array array, int indexer, int indents, Func<Func<bool, string>, Type, object, int, int, string> passToArray)
        {
            // Walks every element in row-major order with an odometer of indices, one counter per
            // dimension, where the last index moves fastest. An empty array sets done up front, so
            // only the openers and closers are written.
            var indices = new int[array.Rank];
            var done = array.Length == 0;

            // All outer openers are written before any element, one per rank, each nested level on
            // a new line one indent deeper. A 2x3 array gets two openers here.
            builder.Append(ArrayPrefix(elementType, array));
            builder.Append(ArrayOpener());
            for (int dimension = 1; dimension < array.Rank; dimension++)
            {
                indents++;
                builder.Append(Environment.NewLine + Indenter.Indent(indents) + ArrayOpener());
            }

            // dimensionsRolledOver counts how many trailing dimensions wrapped on the previous
            // step. Zero means the next element stays in the same innermost row. One or more means
            // that many brackets must be closed and reopened before the next element.
            var dimensionsRolledOver = 0;
            var elementIndex = 0;
            while (!done)
            {
                // Closes the innermost bracket first. The comma is added only when exactly one
                // dimension rolled over, because deeper closings put their comma on the outermost
                // closer they write below.
                if (dimensionsRolledOver > 0)
                {
                    builder.Append(ArrayCloser());
                    if (dimensionsRolledOver == 1) builder.Append(",");
                }
                // Each extra wrapped dimension steps back out one indent and closes another
                // bracket. The comma goes only after the last closer, so sibling groups are
                // separated while the groups closed inside them get none.
                for (int level = 1; level < dimensionsRolledOver; level++)
                {
                    indents--;
                    builder.Append(Environment.NewLine + Indenter.Indent(indents) + ArrayCloser());
                    if (level == dimensionsRolledOver - 1) builder.Append(",");
                }
                // Reopens as many brackets as were closed, mirroring the closing loops, so every
                // element is written at full nesting depth again.
                if (dimensionsRolledOver > 0)
                {
                    builder.Append(Environment.NewLine + Indenter.Indent(indents) + ArrayOpener());
                }
                for (int level = 1; level < dimensionsRolledOver; level++)
                {
                    indents++;
                    builder.Append(Environment.NewLine + Indenter.Indent(indents) + ArrayOpener());
                }

                var element = array.GetValue(indices);
                // The index is copied because the lambda is run later by passToArray or by name
                // lookup. Capturing elementIndex itself would see the value after the increment
                // below.
                var elementIndexCopy = elementIndex;
                builder.Append(passToArray((bool isFirst) => IndexedName(variableName, element, elementIndexCopy), elementType, element, elementIndex, indents));
                elementIndex++;

                dimensionsRolledOver = 0;
                // Advances the odometer. For a 2x3 array the indices go (0,0) (0,1) (0,2), then
                // (0,3) hits GetLength(1)=3, so it becomes (1,0) with one dimension rolled over.
                // After (1,2) the same happens, the carry reaches dimension 0, and (2,0) stops the
                // loop.
                indices[indices.Length - 1]++;
                for (int dimension = indices.Length - 1; dimension >= 0; dimension--)
                {
                    // The loop runs from the last dimension to the first, so one increment can
                    // carry through several dimensions. Each carry overwrites dimensionsRolledOver
                    // with Rank minus the dimension that wrapped, so the outermost wrap wins.
                    if (indices[dimension] == array.GetLength(dimension))
                    {
                        dimensionsRolledOver = array.Rank - dimension;
                        if (dimension > 0)
                        {
                            indices[dimension] = 0;
                            indices[dimension - 1]++;
                        }
                        else
                        {
                            // Only a carry out of dimension 0 ends the walk. Every element has
                            // then been visited exactly once.
                            done = true;
                        }
                    }
                }
                // Elements in the same row are joined with ", ". At a row boundary only a space is
                // written, since the separating comma was already placed after the closer.
                builder.Append(dimensionsRolledOver == 0 ? ", " : " ");
            }

            // Closes the innermost bracket and then each outer one, undoing the indents added by
            // the opening loop so the indent count ends where it started.
            builder.Append(ArrayCloser());
            for (int dimension = 1; dimension < array.Rank; dimension++)
            {
                indents--;
                builder.Append(Environment.NewLine + Indenter.Indent(indents) + ArrayCloser());
            }
            builder.Append(ArraySuffix(elementType, array));
        }

        /// <summary>
        /// Writes out an array initializer.
        /// </summary>
        protected virtual void ArrayBuilder(StringBuilder builder, Func<bool, string> variableName, Type elementType, Array array, int indexer, int indents, Func<Func<bool, string>, Type, object, int, int, string> passToArray)
        {
            baseArrayBuilder(builder, variableName, elementType, array, indexer, indents, passToArray);
        }

        /// <summary>
        /// Retrieves the stored variable name for the provided object, if any.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        protected bool TryGetValue(object obj, out string output)
        {
            // Null is never stored, so a null object always reports no name with an empty output.
            if (obj == null)
            {
                output = "";
                return false;
            }
            return objectStore.TryGetValue(obj, out output);
        }

        #endregion

        #region Type dereferencing and name calcuation helper function definitions

        /// <summary>
        /// Given a type from an enum and a string corresponding to one of its named indices, returns how the value would be accessed
        /// </summary>
        /// <param name="type"></param>
        /// <param name="valueName"></param>
        /// <returns></returns>
        protected abstract string EnumFromTypeAndName(Type type, String valueName);

        /// <summary>
        /// Stringifies an enum for casting to another type. This is generally no different from
        /// casting to an int for languages, but may be different depending on language construct
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string NoncompliantEnumToExplicitValue(Type type, object obj);

        /// <summary>
        /// Provides behavior for casting an object to its primitive value
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string PrimitiveToExplicitValue(Type type, object obj);

        /// <summary>
        /// Provides behavior for passing something to a method
        /// </summary>
        /// <param name="parameterInfo"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string PassToMethodPrefix(ParameterInfo parameterInfo, object obj);

        /// <summary>
        /// Provides behavior for passing something to a struct
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string PassToStructPrefix(FieldInfo fieldInfo, object obj);

        /// <summary>
        /// Provides behavior for ending a line causality
        /// </summary>
        /// <returns></returns>
        protected abstract string LineSuffix();

        /// <summary>
        /// Provides behavior for writing in a null in place of an expected value
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string Null(Type type, object obj);

        /// <summary>
        /// Provides behavior for declaring the type of another object
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string TypeDeclaration(Type type, object obj);

        /// <summary>
        /// Provides behavior for determining where variable brackets go
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string DeclaringBrackets(Type type, object obj);

        /// <summary>
        /// Provides behavior for initializing a field in a struct/class to a specific value
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        protected abstract string FieldInitializer(string fieldName, string fieldValue);

        /// <summary>
        /// Provides behavior for initializing a binary file
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        protected abstract string BinaryFileInitializer(Array array);

        /// <summary>
        /// Provides behavior for initializing an array succinctly
        /// </summary>
        /// <param name="array"></param>
        /// <param name="elementType"></param>
        /// <param name="defaultValue"></param>
        /// <param name="defaultVariableName"></param>
        /// <returns></returns>
        protected abstract string SuccinctArrayInitializer(Array array, Type elementType, object defaultValue, Func<bool, string> defaultVariableName);

        /// <summary>
        /// Provides behavior for writing out the read in of a file
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="variableName"></param>
        /// <param name="fileName"></param>
        /// <param name="length"></param>
        /// <param name="indents"></param>
        protected abstract void WriteReadBinaryFile(ProcedureCallCodeBuilder builder, string variableName, string fileName, int length, int indents);

        /// <summary>
        /// Provides behavior for starting an array declaration
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        protected abstract string ArrayPrefix(Type elementType, Array array);

        /// <summary>
        /// Provides behavior for opening an array declaration
        /// </summary>
        /// <returns></returns>
        protected abstract string ArrayOpener();

        /// <summary>
        /// Provides behavior for closing an array declaration
        /// </summary>
        /// <returns></returns>
        protected abstract string ArrayCloser();

        /// <summary>
        /// Provides behavior for deferencing an array for assignment
        /// </summary>
        /// <param name="indices"></param>
        /// <returns></returns>
        protected abstract string ArrayDereference(params string[] indices);

        /// <summary>
        /// Provides behavior for ending an array declaration
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        protected abstract string ArraySuffix(Type elementType, Array array);

        /// <summary>
        /// Provides behavior for opening a struct declaration
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected abstract string StructOpener(Type type, object obj);

        /// <summary>
        /// Provides behavior for closing a struct declaration
        /// </summary>
        /// <param name="indents"></param>
        /// <returns></returns>
        protected abstract string StructCloser(int indents);
        #endregion

        #region Type dereferencing and name calculation

        /// <summary>
        /// For objects that are IL types, returns the type name. Otherwise, dumps an object instance of its type and provides
        /// that object's field values when passed to the same function.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj">An example object of type objtype</param>
        /// <returns></returns>
        public abstract string TypeName(Type type, object obj);

        /// <summary>
        /// The type's name when no value is at hand.
        /// </summary>
        public string TypeName(Type type) => TypeName(type, null);

        /// <summary>
        /// Writes out struct derefencing for provided variable
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public abstract string StructDereferencer(Type type, object obj, string variableName);

        /// <summary>
        /// Handles the dereferencing for string variables
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected abstract string StringDereferencer(Type type, string variableName);

        /// <summary>
        /// Handles the dereferencing for an enum
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected abstract string EnumDereferencer(Type type, string variableName);

        /// <summary>
        /// Handles the dereferencing for boolean values
        /// </summary>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected abstract string BooleanDereferencer(string variableName);

        /// <summary>
        /// Provides the file extension for include files
        /// </summary>
        /// <returns></returns>
        protected abstract string IncludeFileExtension { get; }
        #endregion

        #region Miscellaneous
        /// <summary>
        /// Provides the requisite context string concatenator
        /// </summary>
        protected abstract string PrintStringConcatenator { get; }

        /// <summary>
        /// Unsigned integer types
        /// </summary>
        protected Type[] unsigned = new Type[] { typeof(byte), typeof(Byte), typeof(ushort), typeof(UInt16), typeof(uint), typeof(UInt32), typeof(ulong), typeof(UInt64) };

        /// <summary>
        /// Signed integer types
        /// </summary>
        protected Type[] signed = new Type[] { typeof(sbyte), typeof(SByte), typeof(short), typeof(Int16), typeof(int), typeof(Int32), typeof(long), typeof(Int64) };

        /// <summary>
        /// Floating point types
        /// </summary>
        protected Type[] fltPnt = new Type[] { typeof(float), typeof(decimal), typeof(Decimal), typeof(double), typeof(Double) };

        /// <summary>
        /// Returns a comment header as grafoi sees fit
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        protected virtual void WriteDocumentationHeader(ProcedureCallCodeBuilder builder)
        {
            StringBuilder builtDocumentationHeader = new StringBuilder();
            // The disclaimer comes first, then a blank line, then the custom section, which may be
            // null and then adds nothing.
            builtDocumentationHeader.AppendLine(Strings.DISCLAIMER(CommentPrefix, CommentSuffix));
            builtDocumentationHeader.AppendLine();
            builtDocumentationHeader.Append(CustomCommentSection);
            builder.AddCodeSnippet(new CodeSnippet(builtDocumentationHeader.ToString(), CodeSnippetType.DocumentationHeader));
        }

        /// <summary>
        /// Retrieves the proper root context variable name for a given execution context.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <param name="namedDevices"></param>
        /// <returns></returns>
        public virtual string ContextObjectVariableName(object executionContext, Dictionary<object, string> namedDevices)
        {
            var trueContext = ContextObjectProvider.GetRootContextObject(executionContext);
            // Matching uses the provider's comparer on the root context. An unnamed context yields
            // "" rather than null.
            return namedDevices.FirstOrDefault(a => ContextObjectProvider.ContextObjectComparer.Equals(a.Key, trueContext)).Value ?? "";
        }

        ///<summary>
        ///Simple function devoted to retrieving the struct info
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected virtual string FieldDereferencer(FieldInfo fieldInfo, string variableName)
        {
            return $"{variableName}.{fieldInfo.Name}";
        }


        /// <summary>
        /// For dereferencing struct contents from methods and properties.
        /// </summary>
        protected virtual string FieldDereferencer(Type type, FieldInfo fieldInfo, object obj, string variableName)
        {
            // Produces a labelled expression such as "\"gain: \" + cfg.gain", with the value part
            // supplied by Dereference for the field's type.
            return $"\"{FieldInfoName(fieldInfo)}: \" + {Dereference(fieldInfo.FieldType, fieldInfo.GetValue(obj), FieldDereferencer(fieldInfo, variableName))}";
        }


        /// <summary>
        /// Handles the dereferencing for signed integer types
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected virtual string SignedDereferencer(Type type, string variableName)
        {
            return variableName;
        }

        /// <summary>
        /// Handles the dereferencing for unsigned integer types
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected virtual string UnsignedDereferencer(Type type, string variableName)
        {
            return variableName;
        }


        /// <summary>
        /// Handles the dereferencing for floating point types
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        protected virtual string FloatDereferencer(Type type, string variableName)
        {
            return variableName;
        }

        /// <summary>
        /// Handles the conversion of a FieldInfo to a useful name
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <returns></returns>
        protected virtual string FieldInfoName(FieldInfo fieldInfo)
        {
            return fieldInfo.Name;
        }

        /// <summary>
        /// Handles the conversion of a PropertyInfo to a useful name
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        public virtual string PropertyInfoName(PropertyInfo propertyInfo)
        {
            return propertyInfo.Name;
        }

        /// <summary>
        /// Handles the dereferencing for multidimensional arrays
        /// </summary>
        /// <param name="ElementType"></param>
        /// <param name="arr"></param>
        /// <param name="variableName"></param>
        /// <param name="arrayRank"></param>
        /// <param name="newLines"></param>
        /// <returns></returns>
        protected virtual string MultiDimensionalArrayPrint(Type ElementType, Array arr, string variableName, int arrayRank, bool newLines = true)
        {
            return $"\"Printing multi-dimensional arrays is not supported at this time.\"";
        }

        /// <summary>
        /// Determines how to deference a variable
        /// </summary>
        /// <param name="type">The type of the object</param>
        /// <param name="variableName">The name of the object</param>
        /// <param name="obj">An example object for recursive lookups, if applicable</param>
        /// <returns></returns>
        protected virtual string Dereference(Type type, object obj, string variableName)
        {
            if (type.IsByRef) type = type.GetElementType();

            // Arrays are checked first because array types are classes and would otherwise reach
            // the struct dereferencer. An array type with a non-array value falls through.
            if (type.IsArray && obj is Array arr)
                return MultiDimensionalArrayPrint(type.GetElementType(), arr, variableName, arr.Rank);

            if (typeof(bool) == type || typeof(bool) == type) return BooleanDereferencer(variableName);

            if (type.IsEnum) return EnumDereferencer(type, variableName);

            // Enums and bool are handled above, so this branch takes only reference types,
            // including strings.
            if (type.IsClass) return StructDereferencer(type, obj, variableName);

            if (unsigned.Contains(type)) return UnsignedDereferencer(type, variableName);

            if (signed.Contains(type)) return SignedDereferencer(type, variableName);

            if (fltPnt.Contains(type)) return FloatDereferencer(type, variableName);

            // Types not listed, such as char, are used by name unchanged.
            return variableName;
        }

        #region Variable naming scheme optizicerions

        /// <summary>
        /// Returns the next available throw-away variable name
        /// </summary>
        /// <returns></returns>
        protected virtual string ThrowawayVariableName()
        {
            // Names are numbered per instance and never reused: throwaway_0, throwaway_1, and so
            // on. CleanSlate does not reset the counter.
            return $"throwaway_{_throwawayVariableIndexer++}";
        }

        private int _throwawayVariableIndexer =0;

        #endregion

        #endregion

        #region Array helper functions

        /// <summary>
        /// Retrieves the array shape discriminator
        /// </summary>
        public IArrayShapeDiscriminator ArrayShapeDiscriminator
        {
            get { return arrayShapeDiscriminator; }
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(ArrayShapeDiscriminator));
                arrayShapeDiscriminator = value;
            }
        }
        #endregion

        #region IOneLineGrafeas

        /// <summary>
        /// Adapter class for using SingleLineRosetta to generate code from a single call
        /// </summary>
        /// <param name="logEntry"></param>
        /// <param name="lineIndex"></param>
        /// <param name="handleReturnValue"></param>
        public ProcedureCallCodeBuilder BuildProcedureCall(ILogEntry logEntry, int lineIndex, string handleReturnValue = "")
        {
            IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions;
            return BuildProcedureCall(new CodeTask("", new List<ILogEntry>() { logEntry }), logEntry, lineIndex, out necessaryHelperFunctions, handleReturnValue); 
        }


        /// <summary>
        /// Adapter class for using SingleLineRosetta to generate code from a single call
        /// </summary>
        /// <param name="logEntry"></param>
        /// <param name="lineIndex"></param>
        /// <param name="necessaryHelperFunctions"></param>
        /// <param name="handleReturnValue"></param>
        public ProcedureCallCodeBuilder BuildProcedureCall(ILogEntry logEntry, int lineIndex, out IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions, string handleReturnValue = "")
        {
            return BuildProcedureCall(new CodeTask("", new List<ILogEntry>() { logEntry }), logEntry, lineIndex, out necessaryHelperFunctions, handleReturnValue);
        }

        #endregion

        #region IManagedScopeCodeBuilderFactory
        private Stack<ProcedureCallCodeBuilder> _builderStack = new Stack<ProcedureCallCodeBuilder>();
        public virtual ProcedureCallCodeBuilder CreateNewProcedureCallCodeBuilder()
        {
            return new ProcedureCallCodeBuilder(this);
        }
        /// <summary>
        /// A generator class that pushes the provided builder onto the stack.
        /// </summary>
        public IDisposable CreateScope(ProcedureCallCodeBuilder currentBuilder)
        {
            // Scopes nest: each push is undone by one dispose, so the current builder reverts to
            // the enclosing one.
            _builderStack.Push(currentBuilder);
            return new Scope(this);

        }
        /// <summary>
        /// A generator class that wraps a newly-generated builder.
        /// Starts off the operation with a new ProcedureCallCodeBuilder
        /// </summary>
        public IDisposable CreateNewScopedProcedureCallCodeBuilder(out ProcedureCallCodeBuilder newBuilder)
        {
            newBuilder = CreateNewProcedureCallCodeBuilder();
            _builderStack.Push(newBuilder);
            return new Scope(this);

        }

        /// <summary>
        /// A simple class to deal with stuff.
        /// </summary>
        private class Scope : IDisposable
        {
            private readonly GrafeasBase _grafeasBase;
            private bool _disposed = false;

            public Scope(GrafeasBase grafeasBase)
            {
                _grafeasBase = grafeasBase ?? throw new ArgumentNullException(nameof(grafeasBase));
            }

            public void Dispose()
            {
                // Disposing twice pops only once, so a repeated dispose cannot remove an outer
                // scope's builder.
                if (!_disposed)
                {
                    _grafeasBase.EndCurrentProcedureCallCodeBuilder();
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Returns the current procedure call code builder. Use in tandem with the using statement.
        /// </summary>
        /// <returns></returns>
        public ProcedureCallCodeBuilder GetCurrentProcedureCallCodeBuilder()
        {
            // Outside any scope there is no current builder, and this returns null.
            if (_builderStack.Count > 0)
            {
                return _builderStack.Peek();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Ends the current procedure call code builder scope, returning the required code snippets to
        /// the calling environment.
        /// </summary>
        private void EndCurrentProcedureCallCodeBuilder()
        {
            // Popping an empty stack is ignored.
            if (_builderStack.Count > 0)
            {
                _builderStack.Pop();
            }
        }
        #endregion

        #region IMultiTypeDocProvider

        public IClassDocStringProvider<string> ClassDocStringProvider { get; set; }

        public IEnumDocStringProvider<string> EnumDocStringProvider { get; set; }

        public IMethodDocStringProvider<string> MethodDocStringProvider { get; set; }

        public IConstructorDocStringProvider<string> ConstructorDocStringProvider { get; set; }

        public virtual bool WriteDocstrings
        {
            // Reads true if any one kind of docstring is enabled. Setting it applies the value to
            // all four.
            get => WriteClassDocstrings || WriteEnumDocstrings || WriteMethodDocstrings || WriteConstructorDocstrings;
            set
            {
                WriteClassDocstrings = value;
                WriteEnumDocstrings = value;
                WriteMethodDocstrings = value;
                WriteConstructorDocstrings = value;
            }
        }

        public virtual string GetClassDocstring(Type classType, int indentations = 0)
        {
            // Without a provider every docstring is "", so callers never receive null.
            return ClassDocStringProvider?.GetClassDocstring(classType, indentations) ?? "";
        }

        public virtual string GetClassFieldDocstring(Type classType, FieldInfo fieldInfo, int indentations = 0)
        {
            return ClassDocStringProvider?.GetClassFieldDocstring(classType, fieldInfo, indentations) ?? "";
        }

        public virtual string GetClassMemberDocstring(Type classType, string memberName, Type memberType, int indentations = 0)
        {
            return ClassDocStringProvider?.GetClassMemberDocstring(classType, memberName, memberType, indentations) ?? "";
        }

        public virtual string GetClassPropertyDocstring(Type classType, PropertyInfo properyInfo, int indentations = 0)
        {
            return ClassDocStringProvider?.GetClassPropertyDocstring(classType, properyInfo, indentations) ?? "";
        }

        public virtual string GetConstructorDocstring(Type classType, ConstructorInfo constructorInfo, int indentations = 0, string constructorName = "")
        {
            return ConstructorDocStringProvider?.GetConstructorDocstring(classType, constructorInfo, indentations, constructorName) ?? "";
        }

        public virtual string GetEnumDocstring(Type enumType, int indentations = 0)
        {
            return EnumDocStringProvider?.GetEnumDocstring(enumType, indentations) ?? "";
        }

        public virtual string GetEnumValueDocstring(Type enumType, string enumValueName, int indentations = 0)
        {
            return EnumDocStringProvider?.GetEnumValueDocstring(enumType, enumValueName, indentations) ?? "";
        }

        public virtual string GetMethodDocstring(MethodInfo methodInfo, int indentations = 0)
        {
            // A null method yields "" before the provider is asked.
            if (methodInfo == null) return "";
            return MethodDocStringProvider?.GetMethodDocstring(methodInfo, indentations) ?? "";
        }

        public virtual string GetMethodParameterDocstring(MethodInfo methodInfo, ParameterInfo parameterInfo, int indentations = 0)
        {
            return MethodDocStringProvider?.GetMethodParameterDocstring(methodInfo, parameterInfo, indentations) ?? "";
        }

        public virtual IEnumerable<((string retval, Type parameterType, ParameterInfo parameterInfo) retvals, string docstring)> GetMethodReturnDocstrings(MethodInfo methodInfo, int indentations = 0)
        {
            // A missing provider yields an empty list, never null.
            return MethodDocStringProvider?.GetMethodReturnDocstrings(methodInfo, indentations)
                ?? new List<((string retval, Type parameterType, ParameterInfo parameterInfo) retvals, string docstring)>();
        }

        [Obsolete("This doesn't apply to the new xml-based docstring provider")]
        public string GetInlineRefDocstring(string refName, int indentations = 0)
        {
            throw new NotImplementedException();
        }

        [Obsolete("This doesn't apply to the new xml-based docstring provider")]
        public Dictionary<string, string> GetAllInlineRefsByName(int indentations = 0)
        {
            throw new NotImplementedException();
        }

        public IDictionary<string, string> ScraperContentByTypeName { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        #endregion

        #region Default strategies

        /// <summary>
        /// Considers no method invocation a getter.
        /// </summary>
        internal class TrivialGetterDiscriminator : IGetterDiscriminator
        {
            public bool IsGetter(MethodInfo method, ParameterInfo parameterInfo)
            {
                return false;
            }
        }

        /// <summary>
        /// Treats every execution context as its own root context.
        /// </summary>
        internal class TrivialContextObjectProvider : IContextObjectProvider
        {
            public string ContextualizeMethod(ClientSideGrafeasBase grafeas, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices)
            {
                // The method is qualified with the device variable found by its raw execution
                // context, so that context must be among the named devices.
                return namedDevices[logEntry.ExecutionContext] + "." + grafeas.GetMethodName(logEntry.Method);
            }

            public object GetRootContextObject(object naiveExecutionContext)
            {
                return naiveExecutionContext;
            }

            public EqualityComparer<object> ContextObjectComparer { get; } = new TrivialObjectComparer();

            /// <summary>
            /// Compares context objects by reference.
            /// </summary>
            internal class TrivialObjectComparer : EqualityComparer<object>
            {
                public override bool Equals(object x, object y)
                {
                    // Reference equality, paired with the object's own hash code, so distinct but
                    // equal-looking devices stay separate.
                    return x == y;
                }

                public override int GetHashCode(object obj)
                {
                    return obj.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Determines parameter direction from the parameter's own attributes.
        /// </summary>
        internal class DefaultParameterDirectionProvider : IParameterDirectionProvider
        {
            public bool IsInParameter(ParameterInfo parameterInfo)
            {
                return parameterInfo.IsIn;
            }

            public bool IsOutParameter(ParameterInfo parameterInfo)
            {
                return parameterInfo.IsOut;
            }
        }

        #endregion
    }
}
