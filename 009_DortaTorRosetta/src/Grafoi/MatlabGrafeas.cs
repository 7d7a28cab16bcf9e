/*
 * Turns a recorded log of .NET method calls into MATLAB or Python scripts that replay those calls
 * through each language's .NET bridge. Each generator fills a ProcedureCallCodeBuilder with typed
 * snippets in order: documentation header, function definition, assembly loading and imports,
 * connection code, board and device contexts, the logged calls, and a closeout. BuildModule writes
 * one self-contained script for a task. BuildTaskModules writes a main script that connects and
 * invokes a separate module per task; it computes device names once across every log and resets
 * the object store before each task. The base class drives the traversal, and these overrides
 * supply each language's syntax for literals, arrays, indexing, loops, printing and reading values
 * back as text.
 */
using DortaTor.EvalClient;
using DortaTor.Peitho;
using DortaTor.Rosetta.CodeBuilderTypes;
using DortaTor.Rosetta.CodeProviders;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.StandAloneDiscriminators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DortaTor.Rosetta.Grafoi
{
    /// <summary>
    /// Generates MATLAB .m files in which the whole task runs inside a function. Includes,
    /// connection code and contexts therefore come after the function line, and each file ends with
    /// end followed by local helper functions.
    /// </summary>
    public class MatlabGrafeas : ClientSideGrafeasBase, IProceduralGrafeas, ITasksGrafeas<MatlabModule>
    {       
        /// <summary>
        /// MATLAB rejects identifiers longer than 63 characters, so VariableNameLookup shortens any
        /// longer name to fit this limit.
        /// </summary>
        internal const int MAXIMUM_VARIABLE_NAME_LENGTH = 63;
        public override IStandAloneDiscriminator StandAloneDiscriminator
        {
            get => base.StandAloneDiscriminator; 
            // Only a TrivialStandAloneDiscriminator, or a subclass since the check uses is, is
            // accepted. Any other value throws before the base property changes, which keeps
            // stand-alone modules out of MATLAB output.
            set
            {
                if (!(value is TrivialStandAloneDiscriminator))
                    throw new NotSupportedException("MATLAB grafeas does not currently support stand-alone object modules.");
                base.StandAloneDiscriminator = value;
            }
        }
        protected override string IncludeFileExtension { get; } = "m";

        protected override string PrintCommand { get; } = "fprintf";

        /// <summary>
        /// Maps an over-long proposed name to its abbreviation, so the same long name always gets
        /// the same short form instead of a new random one. Entries live as long as the instance.
        /// </summary>
        internal Dictionary<string, string> abbreviatedVariableNames = new Dictionary<string, string>();

        /// <summary>
        /// Sets the MATLAB comment prefix, the tab indenter and the MATLAB-flavoured connection and
        /// device-initialization providers that later write the connection and device setup
        /// snippets.
        /// </summary>
        public MatlabGrafeas()
        {
            CommentPrefix = "% ";
            ConnectionCodeProvider = new MatlabTcpClientConnectionCodeProvider("127.0.0.1", "testuser", "123password", @"C:\", "localhost", "8080");
            DeviceContextInitializationProvider = new MatlabDeviceGetInitializationProvider();
            Indenter = new DortaTor.CodeGeneration.Strings.TabIndenter();
            ContextObjectProvider = new DeviceContextObjectProvider();
        }

        /// <summary>
        /// Builds the top of a single-task script. The named devices become the function's output
        /// list, so the device objects are returned when the script is called. Stand-alones and
        /// includes follow the function line, then connection code, then the device contexts that
        /// need that connection.
        /// </summary>
        public override void WriteContext(ICodeTask task, ProcedureCallCodeBuilder codeBuilder, Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
        {
            WriteDocumentationHeader(codeBuilder);
            string deviceIds = string.Join(", ", namedDevices.Values);
            // For devices named dac0 and adc1 and a task named Sweep, this gives "function [dac0,
            // adc1] = Sweep()". The output order follows the dictionary's value order.
            codeBuilder.AddCodeSnippet(new CodeSnippet(string.Format("function [{0}] = {1}(){2}", deviceIds, task.Name, Environment.NewLine), CodeSnippetType.MainMethodDefinition));
            WriteStandAlones(codeBuilder, task, namedDevices);
            WriteIncludes(codeBuilder, AllAssembliesUsedInLog(task));
            StringBuilder builder = new StringBuilder();
            ConnectionCodeProvider.WriteClientConnectionCode(builder);
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.VariableAssignment));
            WriteDeviceContexts(codeBuilder, namedDevices);
        }

        /// <summary>
        /// CleanSlate runs first so state left from an earlier build does not leak into this
        /// module. The scoped builder is only used inside the using block, and the finished builder
        /// is then wrapped as a MatlabModule named after the task.
        /// </summary>
        public CodeModule BuildModule(ICodeTask task)
        {
            CleanSlate();
            ProcedureCallCodeBuilder builder;
            using (CreateNewScopedProcedureCallCodeBuilder(out builder))
            {
                // Named once, so the calls use the same names as the context.
                var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
                WriteContext(task, builder, namedDevices);
                WriteProcedureCalls(builder, task, namedDevices);
                WriteCloseoutContext(task, builder);
            }
            return new MatlabModule(task.Name, builder);
        }

        /// <summary>
        /// The task argument is never read here, which is why BuildTaskModules can pass null for
        /// the main module. The end line closes the main function, and build_str_buff is appended
        /// after it as a local function in the same file.
        /// </summary>
        public override void WriteCloseoutContext(ICodeTask task, ProcedureCallCodeBuilder codeBuilder)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(CustomCloseoutSection);
            builder.AppendLine("end" + Environment.NewLine);
            BuildHelperFunctions(builder);
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.MainMethodCloseout));
        }

        /// <summary>
        /// Emits the board variable before the base class writes the per-device contexts. Those
        /// contexts come after the connection snippet, because the emitted line reads platform.
        /// </summary>
        protected override void WriteDeviceContexts(ProcedureCallCodeBuilder codeBuilder, Dictionary<object, string> namedDevices, int indents = 0)
        {
            StringBuilder builder = new StringBuilder();
            // Takes a one-element range of platform.Boards and converts it to an array. The next
            // line reads element 1 because MATLAB indexing is 1-based.
            builder.AppendLine("\tboardArray = ToArray(GetRange(platform.Boards, 0, 1));");
            builder.AppendLine("\tboard = boardArray(1);");
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.DeviceInitialization));
            base.WriteDeviceContexts(codeBuilder, namedDevices, indents);
        }

        /// <summary>
        /// The main module is added first, so it leads the returned collection. It holds the shared
        /// header, includes for every assembly used by any task, one connection, the device
        /// contexts and one invocation line per task. Every task then gets its own module with its
        /// own function, includes and calls.
        /// </summary>
        public CodeModuleCollection<MatlabModule> BuildTaskModules(IEnumerable<ICodeTask> tasks)
        {
            CleanSlate();
            List<MatlabModule> modules = new List<MatlabModule>();
            var mainBuilder = CreateNewProcedureCallCodeBuilder();
            modules.Add(new MatlabModule("main", mainBuilder));
            WriteDocumentationHeader(mainBuilder);
            // Names are taken from the parent context objects of all logs together. A device used
            // by several tasks therefore has the same variable name in main and in each task
            // function.
            var namedDevices = GetNamedDevices(AllParentContextObjectsInMultipleLogs(tasks));
            string deviceIds = string.Join(", ", namedDevices.Values);
            mainBuilder.AddCodeSnippet(new CodeSnippet(string.Format("function [{0}] = {1}(){2}", deviceIds, "main", Environment.NewLine), CodeSnippetType.MainMethodDefinition));
            WriteIncludes(mainBuilder, AllAssembliesUsedInMultipleLogs(tasks));
            var connection = new StringBuilder();
            ConnectionCodeProvider.WriteClientConnectionCode(connection);
            mainBuilder.AddCodeSnippet(new CodeSnippet(connection.ToString(), CodeSnippetType.VariableAssignment));
            WriteDeviceContexts(mainBuilder, namedDevices);
            foreach (var task in tasks)
            {
                // A fresh object store per task stops object-to-variable names from one task's
                // module being reused in another module, where those variables do not exist.
                objectStore = new Dictionary<object, string>();
                WriteInvokeTask(mainBuilder, task, namedDevices);
                var builder = CreateNewProcedureCallCodeBuilder();
                WriteDocumentationHeader(builder);
                WriteDeclareTask(builder, task, namedDevices);
                WriteStandAlones(builder, task, namedDevices);
                WriteIncludes(builder, AllAssembliesUsedInLog(task));
                WriteProcedureCalls(builder, task, namedDevices);
                WriteCloseoutContext(task, builder);
                modules.Add(new MatlabModule(task.Name, builder));
            }
            // Passing null is allowed because the MATLAB closeout does not use the task.
            WriteCloseoutContext(null, mainBuilder);
            return new CodeModuleCollection<MatlabModule>(modules);
        }

        /// <summary>
        /// Writes a tab-indented call such as "\tSweep(dac0, adc1);", using the same device
        /// argument list that WriteDeclareTask puts in the task's signature.
        /// </summary>
        protected override void WriteInvokeTask(ProcedureCallCodeBuilder main, ICodeTask task, Dictionary<object, string> namedDevices)
        {
            main.AddCodeSnippet(new CodeSnippet(string.Format("\t{0}({1});{2}", task.Name, DevicesToInvocation(task, namedDevices), Environment.NewLine), CodeSnippetType.MainMethodInvocation));
        }

        /// <summary>
        /// Task functions have no outputs, unlike the single-module form, and take the devices as
        /// input parameters, e.g. "function Sweep(dac0, adc1)".
        /// </summary>
        protected override void WriteDeclareTask(ProcedureCallCodeBuilder taskBuilder, ICodeTask task, Dictionary<object, string> namedDevices)
        {
            taskBuilder.AddCodeSnippet(new CodeSnippet(string.Format("function {0}({1}){2}", task.Name, DevicesToInvocation(task, namedDevices), Environment.NewLine), CodeSnippetType.MethodDefinition));
        }

        /// <summary>
        /// MATLAB loads assemblies inside the function, so the includes keep their place after
        /// the function line.
        /// </summary>
        protected override void WriteIncludes(ProcedureCallCodeBuilder codeBuilder, HashSet<Assembly> assemblies)
        {
            var builder = new StringBuilder();
            BuildIncludes(builder, assemblies);
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.Boilerplate));
        }

        /// <summary>
        /// Stand-alone modules are refused by the discriminator setter, so none is ever included.
        /// </summary>
        protected override void WriteIncludeStandAloneModule(ProcedureCallCodeBuilder builder, ICodeTask task, CodeModule module, Func<string> standAloneVariableName, Type parameterType, object obj)
        {
            throw new NotSupportedException("MATLAB grafeas does not currently support stand-alone object modules.");
        }

        /// <summary>
        /// Writes the MATLAB lines that load the framework DLLs from INSTALL_DIRECTORY and every
        /// logged assembly from CLIENT_DIRECTORY, then imports the fixed namespaces, every
        /// namespace in the logged assemblies, each stand-alone module and the custom include
        /// section.
        /// </summary>
        internal void BuildIncludes(StringBuilder builder, HashSet<Assembly> assemblies)
        {
            var assemblyList = assemblies.ToList();
            // Sorting by full name gives the same addAssembly order on every run for the same set
            // of assemblies.
            assemblyList.Sort((x, y) => string.Compare(x.FullName, y.FullName));
            // GetClientDirectory receives the sorted list, so it sees the same order every time.
            string CLIENT_DIRECTORY = GetClientDirectory(assemblyList);
            builder.AppendLine($"\tINSTALL_DIRECTORY = '{INSTALL_DIRECTORY}';");
            builder.AppendLine($"\tCLIENT_DIRECTORY = '{CLIENT_DIRECTORY}';");
            builder.AppendLine($"\tNET.addAssembly([INSTALL_DIRECTORY 'DortaTor.Peitho.dll']);");
            builder.AppendLine($"\tNET.addAssembly([INSTALL_DIRECTORY 'DortaTor.EvalClient.dll']);");
            builder.AppendLine($"\tNET.addAssembly([INSTALL_DIRECTORY 'DortaTor.EvalClient.Installers.dll']);");
            // The DLL name is the simple assembly name before the first comma. For example,
            // "Vendor.Sdk, Version=..., Culture=neutral" becomes 'Vendor.Sdk.dll'.
            assemblyList.ForEach((x) => builder.AppendFormat("\tNET.addAssembly([CLIENT_DIRECTORY '{0}.dll']);{1}", x.FullName.Split(',').First(), Environment.NewLine));
            builder.AppendLine("\timport DortaTor.Peitho.*;");
            builder.AppendLine("\timport DortaTor.EvalClient.*;");
            builder.AppendLine("\timport DortaTor.EvalClient.Installers.*;");
            AllNamespacesInAssemblies(assemblies).ToList().ForEach(space => builder.AppendLine($"\timport {space}.*"));
            standAloneModules.Values.ToList().ForEach((codeModule) => builder.AppendLine($"\timport {codeModule.Name}.*"));
            builder.AppendLine(CustomIncludeSection);
        }

        /// <summary>
        /// The emitted build_str_buff allocates a zero row vector of length len and copies the
        /// character codes of the first cell of s into its start. The rest of the buffer stays
        /// zero, mirroring a fixed-size byte buffer.
        /// </summary>
        private void BuildHelperFunctions(StringBuilder builder)
        {
            builder.Append("%% Buffered String Builder" + Environment.NewLine +
                               "function [buff] = build_str_buff(len, s)" + Environment.NewLine +
                                        "\tbuff = zeros(1, len);" + Environment.NewLine +
                                        "\tba = uint32(s{1});" + Environment.NewLine +
                                        "\tfor i = 1:length(s{1})" + Environment.NewLine +
                                            "\t\tbuff(i) = ba(i);" + Environment.NewLine +
                                        "\tend" + Environment.NewLine +
                               "end" + Environment.NewLine);
        }

        /// <summary>
        /// Names up to 63 characters pass through unchanged. Longer names become the first 6
        /// characters, a 32-character hex GUID with dashes removed, and the last 6 characters, 44
        /// in all. A 70-character name thus shrinks to 44 characters, and the cache returns that
        /// same result on later lookups.
        /// </summary>
        protected override string VariableNameLookup(string variableName, object obj, bool isFirstDeclaration)
        {
            string proposedName = base.VariableNameLookup(variableName, obj, isFirstDeclaration);
            if (MAXIMUM_VARIABLE_NAME_LENGTH >= proposedName.Length) return proposedName;
            if (!abbreviatedVariableNames.ContainsKey(proposedName))
                abbreviatedVariableNames[proposedName] = proposedName.Substring(0, 6) +// start characters
                                            Guid.NewGuid().ToString().Replace("-", string.Empty) + // guaranteed unique ID
                                            proposedName.Substring(proposedName.Length - 6); //end characters
            return abbreviatedVariableNames[proposedName];
        }

        protected override MethodInvocationCodeSnippet MethodInvocation(ICodeTask task, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices, string[] methodSignature, int indexer)
        {
            var methodInfo = logEntry.Method;
            var returnSignature = ReturnSignature(task, logEntry, indexer);
            // MATLAB needs outputs in square brackets, so out and return values are listed as [a,
            // b] = ...; a call with none is written bare.
            var outputs = string.IsNullOrEmpty(returnSignature) ? "" : "[" + returnSignature + "] = ";
            return new MethodInvocationCodeSnippet(methodInfo, Indents(1) + outputs + ContextualizeMethod(logEntry, namedDevices) + "(" + string.Join(", ", methodSignature) + ");");
        }

        /// <summary>
        /// Primitive element arrays use the base literal form. Other element types get an
        /// NET.createArray line sized to the array, then one assignment per element, such as
        /// "\tarr(1) = ...", with each value produced by passToArray under an indexed name.
        /// </summary>
        protected override void ArrayBuilder(StringBuilder builder, Func<bool, string> basename, Type elementType, Array array, int indexer, int indents, Func<Func<bool, string>, Type, object, int, int, string> passToArray)
        {
            if (elementType.IsPrimitive)
            {
                base.ArrayBuilder(builder, basename, elementType, array, indexer, indents, passToArray);
                return;
            }
            string variableName = basename(false);
            builder.AppendLine(string.Format("NET.createArray('{0}', {1});", elementType.FullName, array.Length));
            builder.Append(string.Join(";" + Environment.NewLine, Enumerable.Range(0, array.Length).Select((ii) =>
            {
                object element = array.GetValue(ii);
                // The element index ii is 0-based, and ArrayDereference turns it into MATLAB's
                // 1-based form, so element 0 is assigned as name(1).
                return "\t" + variableName + ArrayDereference(ii) + " = " + passToArray((bool isFirst) => IndexedName(basename, element, ii), elementType, element, ii, indents);
            })));
        }

        /// <summary>
        /// Maps a .NET type to a MATLAB name. Array and by-ref types are first unwrapped to their
        /// element type. Classes and enums keep their full .NET name, and remaining value types use
        /// their lower-cased short name, e.g. Int32 becomes int32 and Double becomes double.
        /// </summary>
        public override string TypeName(Type type, object obj)
        {
            if (type.IsArray) type = type.GetElementType();
            if (type.IsByRef) type = type.GetElementType();
            if (type.IsClass || type.IsEnum) return type.FullName;
            if (typeof(byte) == type || typeof(byte) == type) return "uint8";
            return type.Name.ToLower();
        }

        /// <summary>
        /// Together with the opener, closer and suffix below, a primitive array becomes e.g.
        /// "NET.convertArray([ 1, 2 ], 'System.Int32')", which converts a MATLAB row into a typed
        /// .NET array.
        /// </summary>
        protected override string ArrayPrefix(Type elementType, Array array) => "NET.convertArray(";

        protected override string ArrayOpener() => "[ ";

        protected override string ArrayCloser() => " ]";

        protected override string ArraySuffix(Type elementType, Array array) => ", '" + elementType.FullName + "')";

        /// <summary>
        /// Shifts 0-based indices to MATLAB's 1-based form: indices 0 and 2 give "(1, 3)".
        /// </summary>
        protected override string ArrayDereference(params int[] indices) => "(" + string.Join(", ", indices.Select(index => (index + 1).ToString())) + ")";
        /// <summary>
        /// Index variables are 0-based at runtime, so the shift is written into the expression: i
        /// and j give "(i + 1, j + 1)".
        /// </summary>
        protected override string ArrayDereference(params string[] indices) => "(" + string.Join(", ", indices.Select(index => index + " + 1")) + ")";

        /// <summary>
        /// A trailing semicolon stops MATLAB from echoing each assignment's result to the console.
        /// </summary>
        protected override string LineSuffix() => ";";

        /// <summary>
        /// Renders one logged value as a MATLAB literal. Null becomes NULL, booleans become true or
        /// false, enums are handled by the three cases below, byte-buffer strings go through
        /// build_str_buff, and anything else uses its ToString text.
        /// </summary>
        protected override string PrimitiveToExplicitValue(Type type, object obj)
        {
            if (obj == null) return "NULL";
            if ((obj is Boolean) || (obj is bool))
                return obj.ToString().ToLower();
            if (type.IsEnum)
            {
                // An enum whose ToString is a plain number has no named member for that value, so
                // it falls to NoncompliantEnumToExplicitValue instead of a member reference.
                if (int.TryParse(obj.ToString(), out int _)) return NoncompliantEnumToExplicitValue(type, obj);
                //Bitmasks or "FlagsAttribute"-enabled enum, e.g. "DriveMode Starter, DriveMode Open, DriveMode Valid"
                if (obj.ToString().Contains(",")) return $"System.Enum.Parse({obj.GetType().Name}().GetType(), '" + obj.ToString() + $"')";
                //Single enum member
                return $"{obj.GetType().Name}." + obj.ToString();
            }
            // An 8-byte buffer holding "abc" followed by zeros gives "build_str_buff(8, {'abc'})".
            // The length keeps the original buffer size, while the text has its NUL padding
            // trimmed.
            if (IsString(obj))
                return string.Format("build_str_buff({0}, {{'{1}'}})", (obj as byte[]).Length, // Buffer Size
                    Encoding.Default.GetString(obj as byte[]).Trim('\0'));                 // String Assignment within buffer
            return obj.ToString();
        }

        /// <summary>
        /// The numeric value is dropped, and the enum's type name is emitted as a call with no
        /// arguments.
        /// </summary>
        protected override string NoncompliantEnumToExplicitValue(Type type, object obj) => obj.GetType().Name + "()";

        protected override string Null(Type type, object obj) => "NULL";

        /// <summary>
        /// Enum values are written in their Maskable form. For non-primitive arrays, the base text
        /// is split on line breaks and tabs, empty pieces are dropped, and the pieces are rejoined
        /// with a newline plus tab plus "% ", so every continuation line stays a MATLAB comment.
        /// </summary>
        protected override string ToHumanReadable(Type type, Func<bool, string> basename, object obj, int indexer, int indents)
        {
            if (type.IsEnum) return Maskable(obj);
            if (IsArray(type, obj) && !type.IsPrimitive)
                return string.Join(Environment.NewLine + "\t% ", base.ToHumanReadable(type, basename, obj, indexer, indents).Split(new[] { '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            return base.ToHumanReadable(type, basename, obj, indexer, indents);
        }
        
        protected override string AwaitInput(string text)
        {
            return "input('" + text + "');";
        }

        /// <summary>
        /// The C# "\\n" emits the two characters \n into the script, which fprintf expands into a
        /// newline when the script runs.
        /// </summary>
        protected override string Print(string printText)
        {
            return "fprintf(\"" + printText + "\\n\");";
        }
        protected override string PassToArrayHumanReadable(Func<bool, string> basename, Type type, object obj, int indexer, int indents)
        {
            if (type.IsEnum) return Maskable(obj);
            return base.PassToArrayHumanReadable(basename, type, obj, indexer, indents);
        }

        protected override string StringDereferencer(Type type, string variableName)
        {
            // Returned strings are numeric buffers, and char turns their codes back into text for
            // printing.
            return "char(" + variableName + ")";
        }

        protected override string EnumDereferencer(Type type, string variableName)
        {
            return "char(" + variableName + ")";
        }

        protected override string BooleanDereferencer(string variableName)
        {
            // Uses the 0/1 value plus one as an index into {"False"; "True"}, so 0 prints False
            // and 1 prints True.
            return "subsref({\"False\"; \"True\"}, substruct('{}', {" + variableName + " + 1}))";
        }

        /// <summary>
        /// fread with no size reads the whole file, so length is not used in the MATLAB form.
        /// </summary>
        protected override void WriteReadBinaryFile(ProcedureCallCodeBuilder codeBuilder, string variableName, string fileName, int length, int indents)
        {
            var builder = new StringBuilder();
            builder.AppendLine(Indents(indents) + "file = fopen('" + fileName + "', 'rb');");
            builder.AppendLine(Indents(indents) + variableName + " = fread(file);");
            builder.Append(Indents(indents) + "fclose(file)");
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.ReadFile));
        }

        /// <summary>
        /// NET.createArray only sizes the array, so defaultValue and the default name are not used
        /// here.
        /// </summary>
        protected override string SuccinctArrayInitializer(Array array, Type elementType, object defaultValue, Func<bool, string> defaultVariableName)
        {
            return String.Format("NET.createArray('{0}', {1})", elementType.FullName, array.Length);
        }

        /// <summary>
        /// The end argument is exclusive while MATLAB ranges are inclusive, so start 0 and end 5
        /// give "for i = 0:4".
        /// </summary>
        protected override string ForLoop(string indexerVariableName, int start, int end)
        {
            return string.Format("for {0} = {1}:{2}", indexerVariableName, start, end - 1);
        }

        /// <summary>
        /// Closes the for opened by ForLoop, at the given indentation.
        /// </summary>
        protected override string CloseLoop(int indents)
        {
            return Indents(indents) + "end";
        }
    }

    /// <summary>
    /// Generates Python scripts that use pythonnet (clr). Imports and helpers sit at module level
    /// before the def line, and each task module ends with a __main__ guard so it runs directly but
    /// not when imported by main.
    /// </summary>
    public class PythonGrafeas : ClientSideGrafeasBase, IProceduralGrafeas, ITasksGrafeas<PythonModule>
    {
        protected override string IncludeFileExtension { get; } = "py";

        protected override string PrintCommand { get; } = "print";

        /// <summary>
        /// Same setup as the MATLAB generator, but with a # comment prefix and the Python
        /// connection and device-initialization providers.
        /// </summary>
        public PythonGrafeas()
        {
            CommentPrefix = "# ";
            ConnectionCodeProvider = new PythonTcpClientConnectionCodeProvider("127.0.0.1", "testuser", "123password", @"C:\", "localhost", "8080");
            DeviceContextInitializationProvider = new PythonDeviceGetInitializationProvider();
            Indenter = new DortaTor.CodeGeneration.Strings.TabIndenter();
            ContextObjectProvider = new DeviceContextObjectProvider();
        }

        /// <summary>
        /// Emits the standard imports and the System numeric and Array types that the generated
        /// literals call. It adds both directories to sys.path, references the framework and every
        /// logged assembly by simple name in sorted order, star-imports their namespaces, and
        /// appends the custom include section.
        /// </summary>
        protected override void WriteIncludes(ProcedureCallCodeBuilder codeBuilder, HashSet<Assembly> assemblies)
        {
            var builder = new StringBuilder();
            var assemblyList = assemblies.ToList();
            assemblyList.Sort((x, y) => string.Compare(x.FullName, y.FullName));
            string CLIENT_DIRECTORY = GetClientDirectory(assemblyList);
            var imports = new List<string> { "clr", "System", "sys", "os", "time" };
            imports.ForEach((x) => builder.AppendLine("import " + x));
            builder.AppendLine("from System import Array, Enum, Boolean, SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Single, Double");
            builder.AppendLine();
            builder.AppendLine($"INSTALL_DIRECTORY = '{INSTALL_DIRECTORY}'");
            builder.AppendLine($"CLIENT_DIRECTORY = '{CLIENT_DIRECTORY}'");
            builder.AppendLine();
            builder.AppendLine("sys.path.append(INSTALL_DIRECTORY)");
            // The client directory is added only when it differs from the install directory, so
            // sys.path never gets the same entry twice from here.
            if (!CLIENT_DIRECTORY.Equals(INSTALL_DIRECTORY)) builder.AppendLine("sys.path.append(CLIENT_DIRECTORY)");
            builder.AppendLine();
            builder.AppendLine("clr.AddReference(\"DortaTor.Peitho\")");
            builder.AppendLine("clr.AddReference(\"DortaTor.EvalClient\")");
            builder.AppendLine("clr.AddReference(\"DortaTor.EvalClient.Installers\")");
            assemblyList.ForEach((x) => builder.AppendFormat("clr.AddReference(\"{0}\"){1}", x.FullName.Split(',').First(), Environment.NewLine));
            builder.AppendLine();
            builder.AppendLine("from DortaTor.Peitho import *");
            builder.AppendLine("from DortaTor.EvalClient import *");
            builder.AppendLine("from DortaTor.EvalClient.Installers import *");
            AllNamespacesInAssemblies(assemblies).ToList().ForEach(space => builder.AppendLine($"from {space} import *"));
            builder.AppendLine(CustomIncludeSection);
            builder.AppendLine();
            builder.AppendLine();
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.Import));
        }

        /// <summary>
        /// Unlike MATLAB, stand-alone modules are supported: the generated script star-imports the
        /// module by name.
        /// </summary>
        protected override void WriteIncludeStandAloneModule(ProcedureCallCodeBuilder builder, ICodeTask task, CodeModule module, Func<string> standAloneVariableName, Type parameterType, object obj)
        {
            builder.AddCodeSnippet(new CodeSnippet("from " + module.Name + " import *", CodeSnippetType.Import));
        }

        /// <summary>
        /// The emitted build_str_buff makes a zero list of length size and copies the UTF-8 bytes
        /// of s into its start. It is added as a HelperFunctionCodeSnippet, and every builder that
        /// emits build_str_buff calls needs it.
        /// </summary>
        internal virtual void BuildHelperFunctions(ProcedureCallCodeBuilder codeBuilder)
        {
            var builder = new StringBuilder();
            //buffered string builder
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine("def build_str_buff(size, s):");
            builder.AppendLine("\tbuff = [0] * size");
            builder.AppendLine("\tba = bytearray(s, 'utf8')");
            builder.AppendLine("\tfor i, v in enumerate(ba):");
            builder.AppendLine("\t\tbuff[i] = v");
            builder.AppendLine("\treturn buff");
            builder.AppendLine();
            builder.AppendLine();
            codeBuilder.AddCodeSnippet(new HelperFunctionCodeSnippet(builder.ToString()));
        }

        /// <summary>
        /// Stand-alones, includes and the helper are written at module level before the def line,
        /// so they are defined before the task function body runs. Connection code and device
        /// contexts follow the def line as its body.
        /// </summary>
        public override void WriteContext(ICodeTask task, ProcedureCallCodeBuilder builder, Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
        {
            WriteDocumentationHeader(builder);
            var assemblies = AllAssembliesUsedInLog(task);
            WriteStandAlones(builder, task, namedDevices);
            WriteIncludes(builder, assemblies);
            BuildHelperFunctions(builder);
            builder.AddCodeSnippet(new CodeSnippet($"def {task.Name}():", CodeSnippetType.MainMethodDefinition));
            var connection = new StringBuilder();
            ConnectionCodeProvider.WriteClientConnectionCode(connection);
            builder.AddCodeSnippet(new CodeSnippet(connection.ToString(), CodeSnippetType.VariableAssignment));
            WriteDeviceContexts(builder, namedDevices);
        }

        /// <summary>
        /// Same flow as the MATLAB BuildModule: reset state, name devices once, write the context,
        /// calls and closeout into one scoped builder.
        /// </summary>
        public CodeModule BuildModule(ICodeTask task)
        {
            CleanSlate();
            ProcedureCallCodeBuilder builder;
            using (CreateNewScopedProcedureCallCodeBuilder(out builder))
            {
                var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
                WriteContext(task, builder, namedDevices);
                WriteProcedureCalls(builder, task, namedDevices);
                WriteCloseoutContext(task, builder);
            }
            return new PythonModule(task.Name, builder);
        }

        /// <summary>
        /// Reads task.Name for the guarded call, so unlike the MATLAB closeout it needs a non-null
        /// task. BuildTaskModules writes main's closeout separately for this reason.
        /// </summary>
        public override void WriteCloseoutContext(ICodeTask task, ProcedureCallCodeBuilder codeBuilder)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(CustomCloseoutSection);
            builder.Append(Environment.NewLine + Environment.NewLine);
            builder.AppendLine("if __name__ == '__main__':");
            builder.AppendLine("\t" + task.Name + "()");
            builder.AppendLine();
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.MainMethodCloseout));
        }

        /// <summary>
        /// Python indexes lists from 0, so the first board is simply platform.Boards[0].
        /// </summary>
        protected override void WriteDeviceContexts(ProcedureCallCodeBuilder builder, Dictionary<object, string> namedDevices, int indents = 0)
        {
            builder.AddCodeSnippet(new CodeSnippet("\tboard = platform.Boards[0]", CodeSnippetType.DeviceInitialization));
            base.WriteDeviceContexts(builder, namedDevices, indents);
        }

        /// <summary>
        /// Follows the MATLAB multi-task flow, but main imports each task module and calls its
        /// function with the module prefix. Task modules carry their own includes and helper and
        /// end with a __main__ guard.
        /// </summary>
        public CodeModuleCollection<PythonModule> BuildTaskModules(IEnumerable<ICodeTask> tasks)
        {
            CleanSlate();
            List<PythonModule> modules = new List<PythonModule>();
            var mainBuilder = CreateNewProcedureCallCodeBuilder();
            modules.Add(new PythonModule("main", mainBuilder));
            WriteDocumentationHeader(mainBuilder);
            var namedDevices = GetNamedDevices(AllParentContextObjectsInMultipleLogs(tasks));
            WriteIncludes(mainBuilder, AllAssembliesUsedInMultipleLogs(tasks));
            BuildHelperFunctions(mainBuilder);
            var main = new StringBuilder();
            foreach (var task in tasks)
                main.AppendLine("import " + task.Name);
            main.AppendLine();
            main.AppendLine("def main():");
            // The connection code is appended to the same text as "def main():", so it becomes the
            // start of main's body.
            ConnectionCodeProvider.WriteClientConnectionCode(main);
            mainBuilder.AddCodeSnippet(new CodeSnippet(main.ToString(), CodeSnippetType.MainMethodDefinition));
            WriteDeviceContexts(mainBuilder, namedDevices);
            foreach (var task in tasks)
            {
                objectStore = new Dictionary<object, string>();
                WriteInvokeTask(mainBuilder, task, namedDevices);
                var builder = CreateNewProcedureCallCodeBuilder();
                WriteDocumentationHeader(builder);
                WriteStandAlones(builder, task, namedDevices);
                WriteIncludes(builder, AllAssembliesUsedInLog(task));
                BuildHelperFunctions(builder);
                WriteDeclareTask(builder, task, namedDevices);
                WriteProcedureCalls(builder, task, namedDevices);
                WriteCloseoutContext(task, builder);
                modules.Add(new PythonModule(task.Name, builder));
            }
            // main() is called at module level without a __main__ guard, so it also runs if this
            // file is imported.
            mainBuilder.AddCodeSnippet(new CodeSnippet(CustomCloseoutSection + Environment.NewLine + "main()", CodeSnippetType.MainMethodCloseout));
            return new CodeModuleCollection<PythonModule>(modules);
        }

        protected override void WriteInvokeTask(ProcedureCallCodeBuilder main, ICodeTask task, Dictionary<object, string> namedDevices)
        {
            // Calls Module.Function because main imports each task module by name, e.g.
            // "Sweep.Sweep(dac0, adc1);".
            main.AddCodeSnippet(new CodeSnippet(string.Format(Indents(1) + task.Name + "." + task.Name + "({0});" + Environment.NewLine, DevicesToInvocation(task, namedDevices)), CodeSnippetType.MainMethodInvocation));
        }

        protected override void WriteDeclareTask(ProcedureCallCodeBuilder taskBuilder, ICodeTask task, Dictionary<object, string> namedDevices)
        {
            taskBuilder.AddCodeSnippet(new CodeSnippet($"def {task.Name}({DevicesToInvocation(task, namedDevices)}):", CodeSnippetType.MethodDefinition));
        }

        protected override MethodInvocationCodeSnippet MethodInvocation(ICodeTask task, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices, string[] methodSignature, int indexer)
        {
            var methodInfo = logEntry.Method;
            var returnSignature = ReturnSignature(task, logEntry, indexer);
            // Python unpacks multiple outputs as a plain tuple, e.g. "a, b = ", with no brackets,
            // and a call without outputs is written bare.
            var outputs = string.IsNullOrEmpty(returnSignature) ? "" : returnSignature + " = ";
            return new MethodInvocationCodeSnippet(methodInfo, Indents(1) + outputs + ContextualizeMethod(logEntry, namedDevices) + "(" + string.Join(", ", methodSignature) + ")");
        }

        protected override string StringDereferencer(Type type, string variableName) => variableName + ".decode('utf-8')";

        protected override string EnumDereferencer(Type type, string variableName) => "Enum.GetName(" + type.Name + ", " + variableName + ")";

        protected override string BooleanDereferencer(string variableName) => "(\"True\" if " + variableName + " else \"False\")";

        /// <summary>
        /// Wraps the value in its .NET type before calling ToString, e.g. "(Int32(x)).ToString()",
        /// so the printed text uses .NET formatting.
        /// </summary>
        protected override string SignedDereferencer(Type type, string variableName) => "(" + TypeName(type, 0) + "(" + variableName + ")).ToString()";

        protected override string UnsignedDereferencer(Type type, string variableName) => "(" + TypeName(type, 0) + "(" + variableName + ")).ToString()";

        protected override string FloatDereferencer(Type type, string variableName) => "(" + TypeName(type, 0) + "(" + variableName + ")).ToString()";

        /// <summary>
        /// Uses the short .NET name, e.g. Int32, which matches the System types imported at the top
        /// of each script.
        /// </summary>
        public override string TypeName(Type type, object obj) => type.Name;

        /// <summary>
        /// Renders one logged value as a Python literal. Null becomes None, and by-ref types are
        /// unwrapped first. The remaining branches handle booleans, enums, byte-buffer strings and,
        /// last, any other value wrapped in its System type.
        /// </summary>
        protected override string PrimitiveToExplicitValue(Type type, object obj)
        {
            if (obj == null) return "None";
            if (type.IsByRef) type = type.GetElementType();
            if ((type == typeof(Boolean)) || (type == typeof(bool)))
                return "Boolean(" + obj.ToString() + ")";
            if (type.IsEnum)
            {
                int i = 0;
                // A plain-number ToString means no named member exists for the value, so the
                // number itself is emitted.
                if (int.TryParse(obj.ToString(), out i)) return NoncompliantEnumToExplicitValue(type, obj);
                return Maskable(obj);
            }
            if (IsString(obj))
            {
                string buffString = Encoding.Default.GetString(obj as byte[]).Trim('\0');
                return string.Format("build_str_buff({0}, \"{1}\")", (obj as byte[]).Length, // Buffer Size
                    buffString);                 // String Assignment within buffer
            }
            // The fallback wraps the value in its System type, so 5 as Int32 becomes "Int32(5)".
            return TypeName(type, obj) + "(" + obj.ToString() + ")";
        }

        protected override string AwaitInput(string text) => $"input(\"{text}\")";
        protected override string Print(string printText) => $"print(\"{printText}\")";

        protected override void WriteReadBinaryFile(ProcedureCallCodeBuilder codeBuilder, string variableName, string fileName, int length, int indents)
        {
            var builder = new StringBuilder();
            builder.AppendLine(Indents(indents) + "file = open(\"" + fileName + "\", \"rb\")");
            // Unlike the MATLAB form, at most length bytes are read, and the bytes are turned into
            // a list of ints.
            builder.AppendLine(string.Format("{0}{1} = list(file.read({2}))", Indents(indents), variableName, length));
            builder.AppendLine(Indents(indents) + "file.close()");
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.ReadFile));
        }

        /// <summary>
        /// Repeats the first element's literal across the whole length. A 4-element Int32 array of
        /// zeros gives "Array[Int32]([Int32(0)] * 4)", while an empty array gives
        /// "Array[Int32]([])".
        /// </summary>
        protected override string SuccinctArrayInitializer(Array array, Type elementType, object defaultValue, Func<bool, string> defaultVariableName)
        {
            var arrayOpener = ArrayPrefix(elementType, array);
            var arrayCloser = ArraySuffix(elementType, array);
            if (array.Length == 0) return (arrayOpener + "[]" + arrayCloser);
            return String.Format("{0}[{1}] * {2}{3}", arrayOpener, ToExplicitValue(elementType, defaultVariableName, array.GetValue(0), 0, 0, PassToHorizontalArray), array.Length, arrayCloser);
        }

        /// <summary>
        /// Repeats the element type once per array rank: an int[] gives "Array[Int32](", which the
        /// opener, closer and suffix complete as "Array[Int32]([ 1, 2 ])".
        /// </summary>
        protected override string ArrayPrefix(Type elementType, Array array) => "Array" + String.Concat(Enumerable.Repeat("[" + elementType.Name + "]", array.Rank)) + "(";

        protected override string ArrayOpener() => "[ ";

        protected override string ArrayCloser() => " ]";

        protected override string ArraySuffix(Type elementType, Array array) => ")";

        protected override string Null(Type type, object obj) => "None";

        /// <summary>
        /// .NET arrays take all their indices in one pair of brackets, e.g. [1, 2].
        /// </summary>
        protected override string ArrayDereference(params string[] indices) => "[" + string.Join(", ", indices) + "]";

        protected override string NoncompliantEnumToExplicitValue(Type type, object obj) => obj.ToString();

        /// <summary>
        /// range already excludes its end, so no adjustment is needed: start 0 and end 5 give "for
        /// i in range(0, 5):".
        /// </summary>
        protected override string ForLoop(string indexerVariableName, int start, int end)
        {
            return $"for {indexerVariableName} in range({start}, {end}):";
        }

        /// <summary>
        /// Python ends blocks by indentation, so a loop needs no closing line.
        /// </summary>
        protected override string CloseLoop(int indents)
        {
            return string.Empty;
        }
    }
}
