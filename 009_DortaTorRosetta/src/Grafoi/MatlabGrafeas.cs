using DortaTor.EvalClient;
using DortaTor.EvalClient.Installers;
using DortaTor.EvalClient.ParameterTypes;
using DortaTor.Peitho;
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
    /// Emits MATLAB scripts: a main function connects and sets up devices, and each task becomes a
    /// function taking the device variables as arguments and replaying the logged calls.
    /// </summary>
    public class MatlabGrafeas : ClientSideGrafeasBase, IProceduralGrafeas, ITasksGrafeas<MatlabModule>
    {       
        /// <summary>
        /// Names longer than this are abbreviated by VariableName, since MATLAB limits identifiers
        /// to 63 characters.
        /// </summary>
        internal const int MAXIMUM_VARIABLE_NAME_LENGTH = 63;
        public override IStandAloneDiscriminator StandAloneDiscriminator
        {
            get => base.StandAloneDiscriminator; 
            // Only the trivial discriminator is accepted, so no stand-alone object modules are
            // ever produced for MATLAB; any other value throws before the base is changed.
            set
            {
                if (!(value is TrivialStandAloneDiscriminator))
                    throw new NotSupportedException("MATLAB grafeas does not currently support stand-alone object modules.");
                base.StandAloneDiscriminator = value;
            }
        }
        internal override string IncludeFileExtension { get; } = "m";

        internal override string PrintCommand { get; } = "fprintf";

        internal Dictionary<string, string> abbreviatedVariableNames = new Dictionary<string, string>();

        public MatlabGrafeas()
        {
            CommentPrefix = "% ";
            // Connection values are fixed here; the generated script connects with exactly these
            // settings unless the provider is replaced.
            ConnectionCodeProvider = new MatlabTcpClientConnectionCodeProvider("127.0.0.1", "testuser", "123password", @"C:\", "localhost", "8080");
            DeviceContextInitializationProvider = new MatlabDeviceGetInitializationProvider();
        }

        public override StringBuilder SetContext(CodeTask task)
        {
            StringBuilder builder = new StringBuilder();
            BuildDocumentationHeader(builder);
            var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
            string deviceIds = string.Join(", ", namedDevices.Values);
            // The device variables become the function's outputs so the caller can keep using the
            // devices after the script returns.
            builder.AppendFormat("function [{0}] = {1}(){2}{2}", deviceIds, task.Name, Environment.NewLine);
            // Stand-alones and includes come before the connection code so assemblies are loaded
            // before any client type is used.
            BuildStandAlones(builder, task, namedDevices);
            BuildIncludes(builder, AllAssembliesUsedInLog(task));
            builder.AppendLine();
            ConnectionCodeProvider.WriteClientConnectionCode(builder);
            BuildDeviceContexts(builder, namedDevices);
            return builder;
        }

        public CodeModule BuildModule(CodeTask task)
        {
            var builder = SetContext(task);
            // Recomputed from the same log as SetContext, so the names match the ones already
            // written into the builder.
            var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
            BuildProcedureCalls(builder, task, namedDevices);
            builder.Append(CloseoutContext(task).ToString());
            return new MatlabModule(task.Name, builder);
        }

        public override string CloseoutContext(CodeTask task)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(CustomCloseoutSection);
            // Helper functions go after the closing end because MATLAB script files need local
            // functions after the main body.
            builder.AppendLine("end" + Environment.NewLine);
            BuildHelperFunctions(builder);
            return builder.ToString();
        }

        protected override void BuildDeviceContexts(StringBuilder builder, Dictionary<BaseDevice, string> namedDevices)
        {
            // Takes only the first board: GetRange(0, 1) yields a one-element .NET list and MATLAB
            // indexes the converted array from 1.
            builder.AppendLine("\tboardArray = ToArray(GetRange(platform.Boards, 0, 1));");
            builder.AppendLine("\tboard = boardArray(1);");
            base.BuildDeviceContexts(builder, namedDevices);
        }

        public CodeModuleCollection<MatlabModule> BuildTaskModules(IEnumerable<CodeTask> tasks)
        {
            List<MatlabModule> modules = new List<MatlabModule>();
            StringBuilder mainBuilder = new StringBuilder();
            modules.Add(new MatlabModule("main", mainBuilder));
            BuildDocumentationHeader(mainBuilder);
            var namedDevices = GetNamedDevices(AllParentContextObjectsInMultipleLogs(tasks));
            string deviceIds = string.Join(", ", namedDevices.Values);
            mainBuilder.AppendFormat("function [{0}] = {1}(){2}{2}", deviceIds, "main", Environment.NewLine);
            BuildIncludes(mainBuilder, AllAssembliesUsedInMultipleLogs(tasks));
            mainBuilder.AppendLine();
            ConnectionCodeProvider.WriteClientConnectionCode(mainBuilder);
            BuildDeviceContexts(mainBuilder, namedDevices);
            // Each task gets its own module; main only calls them in log order with the device
            // variables it created.
            foreach (var task in tasks)
            {
                // The object store is reset per task so variable names recorded for one task's
                // objects are not reused in another task's function.
                objectStore = new Dictionary<object, string>();
                // Built from this task's own context objects, so each call passes only the devices
                // that task uses, named as in main.
                deviceIds = string.Join(", ", AllParentContextObjectsInLog(task).Select((contextObject) => ContextObjectVariableName(contextObject, namedDevices)));
                mainBuilder.AppendFormat("\t{0}({1});{2}", task.Name, deviceIds, Environment.NewLine + Environment.NewLine);
                StringBuilder builder = new StringBuilder();
                BuildDocumentationHeader(builder);
                builder.AppendFormat("function {0}({1}){2}", task.Name, deviceIds, Environment.NewLine + Environment.NewLine);
                BuildStandAlones(builder, task, namedDevices);
                BuildIncludes(builder, AllAssembliesUsedInLog(task));
                BuildProcedureCalls(builder, task, namedDevices);
                builder.Append(CloseoutContext(task).ToString());
                modules.Add(new MatlabModule(task.Name, builder));
            }
            // Main is closed only after all task calls are appended.
            mainBuilder.AppendLine(CustomCloseoutSection);
            mainBuilder.AppendLine("end" + Environment.NewLine);
            BuildHelperFunctions(mainBuilder);
            return new CodeModuleCollection<MatlabModule>(modules);
        }

        internal override void BuildIncludes(StringBuilder builder, HashSet<Assembly> assemblies)
        {
            var assemblyList = assemblies.ToList();
            // Sorting by full name keeps the addAssembly lines in a stable order between runs.
            assemblyList.Sort((x, y) => string.Compare(x.FullName, y.FullName));
            string CLIENT_DIRECTORY = GetClientDirectory(assemblyList);
            builder.AppendLine($"\tINSTALL_DIRECTORY = '{INSTALL_DIRECTORY}';");
            builder.AppendLine($"\tCLIENT_DIRECTORY = '{CLIENT_DIRECTORY}';");
            // The three core assemblies are always loaded from the install directory; log
            // assemblies load from the client directory.
            builder.AppendLine($"\tNET.addAssembly([INSTALL_DIRECTORY 'DortaTor.Peitho.dll']);");
            builder.AppendLine($"\tNET.addAssembly([INSTALL_DIRECTORY 'DortaTor.EvalClient.dll']);");
            builder.AppendLine($"\tNET.addAssembly([INSTALL_DIRECTORY 'DortaTor.EvalClient.Installers.dll']);");
            // The full name is cut at the first comma, so "Foo.Bar, Version=..." loads
            // "Foo.Bar.dll".
            assemblyList.ForEach((x) => builder.AppendFormat("\tNET.addAssembly([CLIENT_DIRECTORY '{0}.dll']);{1}", x.FullName.Split(',').First(), Environment.NewLine));
            builder.AppendLine("\timport DortaTor.Peitho.*;");
            builder.AppendLine("\timport DortaTor.EvalClient.*;");
            builder.AppendLine("\timport DortaTor.EvalClient.Installers.*;");
            AllNamespacesInAssemblies(assemblies).ToList().ForEach(space => builder.AppendLine($"\timport {space}.*"));
            standAloneModules.Values.ToList().ForEach((codeModule) => builder.AppendLine($"\timport {codeModule.Name}.*"));
            builder.AppendLine(CustomIncludeSection);
        }

        private void BuildHelperFunctions(StringBuilder builder)
        {
            // build_str_buff(len, s) returns a 1-by-len numeric buffer holding the character codes
            // of s{1} followed by zeros, e.g. len 4 and 'ab' give [97 98 0 0].
            builder.Append("%% Buffered String Builder" + Environment.NewLine +
                               "function [buff] = build_str_buff(len, s)" + Environment.NewLine +
                                        "\tbuff = zeros(1, len);" + Environment.NewLine +
                                        "\tba = uint32(s{1});" + Environment.NewLine +
                                        "\tfor i = 1:length(s{1})" + Environment.NewLine +
                                            "\t\tbuff(i) = ba(i);" + Environment.NewLine +
                                        "\tend" + Environment.NewLine +
                               "end" + Environment.NewLine);
        }

        internal override string VariableName(string basename, object obj, int indexer)
        {
            string proposedName = base.VariableName(basename, obj, indexer);
            // Names up to the limit are returned unchanged.
            if (MAXIMUM_VARIABLE_NAME_LENGTH >= proposedName.Length) return proposedName;
            // The abbreviation is cached so the same long name maps to the same identifier every
            // time it is used.
            if (!abbreviatedVariableNames.ContainsKey(proposedName))
                abbreviatedVariableNames[proposedName] = proposedName.Substring(0, 6) +// start characters
                                            Guid.NewGuid().ToString().Replace("-", string.Empty) + // guaranteed unique ID
                                            proposedName.Substring(proposedName.Length - 6); //end characters
            return abbreviatedVariableNames[proposedName];
        }

        internal override string MethodInvocation(LogEntry logEntry, Dictionary<BaseDevice, string> namedDevices, string methodSignature, int indexer)
        {
            var methodInfo = GetMethodInfo(logEntry);
            // MATLAB needs outputs in square brackets, so out and return values are listed as [a,
            // b] = ...
            return Indents(1) + "[" + ReturnSignature(methodInfo, indexer) + "] = " + GetFullMethodName(methodInfo, logEntry, namedDevices) + "(" + methodSignature + ");";
        }

        internal override void ArrayBuilder(StringBuilder builder, string basename, Type elementType, Array array, int indexer, int indents, Func<string, Type, object, int, int, string> passToArray)
        {
            // Primitive arrays use the base literal form wrapped by ArrayPrefix and ArraySuffix;
            // other element types need a created .NET array filled one element at a time.
            if (elementType.IsPrimitive)
            {
                base.ArrayBuilder(builder, basename, elementType, array, indexer, indents, passToArray);
                return;
            }
            string variableName = VariableName(basename, array, indexer);
            builder.AppendLine(string.Format("NET.createArray('{0}', {1});", elementType.FullName, array.Length));
            builder.Append(string.Join(";" + Environment.NewLine, Enumerable.Range(0, array.Length).Select((ii) =>
            {
                object element = array.GetValue(ii);
                // Each element gets its own variable name and is assigned by 1-based index through
                // ArrayDereference.
                return "\t" + variableName + ArrayDereference(ii) + " = " + passToArray(VariableName(basename, element, indexer), elementType, element, ii, indents);
            })));
        }

        internal override string TypeName(Type type, object obj)
        {
            // Arrays and by-ref parameters are named by their element type.
            if (type.IsArray) type = type.GetElementType();
            if (type.IsByRef) type = type.GetElementType();
            if (type.IsClass || type.IsEnum) return type.FullName;
            // Byte maps to MATLAB's uint8; other value types use the lower-case .NET name, e.g.
            // Int32 becomes "int32".
            if (typeof(byte) == type || typeof(byte) == type) return "uint8";
            return type.Name.ToLower();
        }

        internal override string ArrayPrefix(Type elementType, Array array) => "NET.convertArray(";

        internal override string ArrayOpener() => "[ ";

        internal override string ArrayCloser() => " ]";

        internal override string ArraySuffix(Type elementType, Array array) => ", '" + elementType.FullName + "')";

        /// <summary>
        /// Generated indexes are shifted by one because MATLAB arrays start at 1, e.g. C# index 0
        /// becomes (1).
        /// </summary>
        internal override string ArrayDereference(int index) => "(" + (index + 1).ToString() + ")";
        internal override string ArrayDereference(string index) => "(" + index + " + 1)";

        internal override string LineSuffix() => ";";

        internal override string PrimitiveToExplicitValue(Type type, object obj)
        {
            // Null becomes the text NULL in the generated code.
            if (obj == null) return "NULL";
            if ((obj is Boolean) || (obj is bool))
                return obj.ToString().ToLower();
            if (type.IsEnum)
            {
                // An enum value with no named member prints as a number, so the type's default
                // constructor is emitted instead.
                if (int.TryParse(obj.ToString(), out int _)) return obj.GetType().Name + "()";
                //Bitmasks or "FlagsAttribute"-enabled enum, e.g. "DriveMode Starter, DriveMode Open, DriveMode Valid"
                if (obj.ToString().Contains(",")) return $"System.Enum.Parse({obj.GetType().Name}().GetType(), '" + obj.ToString() + $"')";
                //Single enum member
                return $"{obj.GetType().Name}." + obj.ToString();
            }
            // String buffers are rebuilt at their full byte length with trailing NUL characters
            // dropped from the literal.
            if (IsString(obj))
                return string.Format("build_str_buff({0}, '{1}')", (obj as byte[]).Length, // Buffer Size
                    Encoding.Default.GetString(obj as byte[]).Trim('\0'));                 // String Assignment within buffer
            return obj.ToString();
        }

        internal override string Null() => "NULL";

        internal override string ToHumanReadable(Type type, string basename, object obj, int indexer, int indents)
        {
            if (type.IsEnum) return Maskable(obj);
            if (IsArray(type, obj) && !type.IsPrimitive)
                return string.Join(Environment.NewLine + "\t% ", base.ToHumanReadable(type, basename, obj, indexer, indents).Split(new[] { '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            return base.ToHumanReadable(type, basename, obj, indexer, indents);
        }
        
        internal override string AwaitInput(string text)
        {
            return "input('" + text + "');";
        }

        internal override string Print(string printText)
        {
            return "fprintf(\"" + printText + "\\n\");";
        }
        internal override string PassToArrayHumanReadable(string basename, Type type, object obj, int indexer, int indents)
        {
            if (type.IsEnum) return Maskable(obj);
            return base.PassToArrayHumanReadable(basename, type, obj, indexer, indents);
        }

        internal override string StringDereferencer(Type type, string variableName)
        {
            return "char(" + variableName + ")";
        }

        internal override string EnumDereferencer(Type type, string variableName)
        {
            return "char(" + variableName + ")";
        }

        internal override string BooleanDereferencer(string variableName)
        {
            // Maps false/true (0/1) to a 1-based cell index, giving "False" or "True".
            return "subsref({\"False\"; \"True\"}, substruct('{}', {" + variableName + " + 1}))";
        }

        internal override void ReadBinaryFile(StringBuilder builder, string variableName, string fileName, int length, int indents)
        {
            builder.AppendLine(Indents(indents) + "file = fopen('" + fileName + "', 'rb');");
            // The length argument is not used here; fread reads the whole file.
            builder.AppendLine(Indents(indents) + variableName + " = fread(file);");
            builder.Append(Indents(indents) + "fclose(file)");
        }

        internal override string SuccinctArrayInitializer(Type elementType, Array array)
        {
            return String.Format("NET.createArray('{0}', {1})", elementType.FullName, array.Length);
        }

        internal override string ForLoop(string indexerVariableName, int start, int end)
        {
            // The end bound is exclusive, so MATLAB's inclusive range stops at end - 1, e.g. 0 to
            // 4 gives 0:3.
            return string.Format("for {0} = {1}:{2}", indexerVariableName, start, end - 1);
        }

        internal override string CloseLoop(int indents)
        {
            return Indents(indents) + "end";
        }
    }

    /// <summary>
    /// Emits Python scripts that use Python for .NET (clr) to load the client assemblies and replay
    /// the logged calls.
    /// </summary>
    public class PythonGrafeas : ClientSideGrafeasBase, IProceduralGrafeas, ITasksGrafeas<PythonModule>
    {
        internal override string IncludeFileExtension { get; } = "py";

        internal override string PrintCommand { get; } = "print";

        public PythonGrafeas()
        {
            CommentPrefix = "# ";
            ConnectionCodeProvider = new PythonTcpClientConnectionCodeProvider("127.0.0.1", "testuser", "123password", @"C:\", "localhost", "8080");
            DeviceContextInitializationProvider = new PythonDeviceGetInitializationProvider();
        }

        internal override void BuildIncludes(StringBuilder builder, HashSet<Assembly> assemblies)
        {
            var assemblyList = assemblies.ToList();
            assemblyList.Sort((x, y) => string.Compare(x.FullName, y.FullName));
            string CLIENT_DIRECTORY = GetClientDirectory(assemblyList);
            var imports = new List<string> { "clr", "System", "sys", "os", "time" };
            imports.ForEach((x) => builder.AppendLine("import " + x));
            builder.AppendLine("from System import Array, Enum, Boolean, SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64");
            builder.AppendLine();
            builder.AppendLine($"INSTALL_DIRECTORY = '{INSTALL_DIRECTORY}'");
            builder.AppendLine($"CLIENT_DIRECTORY = '{CLIENT_DIRECTORY}'");
            builder.AppendLine();
            builder.AppendLine("sys.path.append(INSTALL_DIRECTORY)");
            // The client directory is added to the path only when it differs from the install
            // directory, to avoid a duplicate entry.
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
        }

        internal override void IncludeStandAloneModule(StringBuilder builder, CodeModule module, string standAloneVariableName, Type parameterType, object obj)
        {
            builder.AppendLine("from " + module.Name + " import *");
        }

        internal virtual void BuildHelperFunctions(StringBuilder builder)
        {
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
        }

        public override StringBuilder SetContext(CodeTask task)
        {
            StringBuilder builder = new StringBuilder();
            BuildDocumentationHeader(builder);
            var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
            var assemblies = AllAssembliesUsedInLog(task);
            BuildStandAlones(builder, task, namedDevices);
            BuildIncludes(builder, assemblies);
            // Helpers are written at module level before the task function so they exist when it
            // runs.
            BuildHelperFunctions(builder);
            builder.AppendLine($"def {task.Name}():");
            ConnectionCodeProvider.WriteClientConnectionCode(builder);
            BuildDeviceContexts(builder, namedDevices);
            return builder;
        }

        public CodeModule BuildModule(CodeTask task)
        {
            var builder = SetContext(task);
            var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
            BuildProcedureCalls(builder, task, namedDevices);
            builder.Append(CloseoutContext(task).ToString());
            return new PythonModule(task.Name, builder);
        }

        public override string CloseoutContext(CodeTask task)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(CustomCloseoutSection);
            builder.Append(Environment.NewLine + Environment.NewLine);
            builder.AppendLine("if __name__ == '__main__':");
            builder.AppendLine("\t" + task.Name + "()");
            builder.AppendLine();
            return builder.ToString();
        }

        protected override void BuildDeviceContexts(StringBuilder builder, Dictionary<BaseDevice, string> namedDevices)
        {
            builder.AppendLine("\tboard = platform.Boards[0]");
            base.BuildDeviceContexts(builder, namedDevices);
        }

        public CodeModuleCollection<PythonModule> BuildTaskModules(IEnumerable<CodeTask> tasks)
        {
            List<PythonModule> modules = new List<PythonModule>();
            StringBuilder mainBuilder = new StringBuilder();
            modules.Add(new PythonModule("main", mainBuilder));
            BuildDocumentationHeader(mainBuilder);
            var namedDevices = GetNamedDevices(AllParentContextObjectsInMultipleLogs(tasks));
            BuildIncludes(mainBuilder, AllAssembliesUsedInMultipleLogs(tasks));
            BuildHelperFunctions(mainBuilder);
            mainBuilder.AppendLine();
            foreach (var task in tasks)
                mainBuilder.AppendLine("import " + task.Name);
            mainBuilder.AppendLine();
            mainBuilder.AppendLine("def main():");
            ConnectionCodeProvider.WriteClientConnectionCode(mainBuilder);
            BuildDeviceContexts(mainBuilder, namedDevices);
            foreach (var task in tasks)
            {
                // The object store is reset per task so variable names are not shared between task
                // modules.
                objectStore = new Dictionary<object, string>();
                string deviceIds = string.Join(", ", AllParentContextObjectsInLog(task).Select((contextObject) => ContextObjectVariableName(contextObject, namedDevices)));
                mainBuilder.AppendFormat(Indents(1) + task.Name + "." + task.Name + "({0});" + Environment.NewLine + Environment.NewLine, deviceIds);
                StringBuilder builder = new StringBuilder();
                BuildDocumentationHeader(builder);
                BuildStandAlones(builder, task, namedDevices);
                BuildIncludes(builder, AllAssembliesUsedInLog(task));
                BuildHelperFunctions(builder);
                builder.AppendLine();
                // The task function takes the device variables main passes, in the same order.
                builder.AppendLine($"def {task.Name}({deviceIds}):");
                BuildProcedureCalls(builder, task, namedDevices);
                builder.Append(CloseoutContext(task).ToString());
                modules.Add(new PythonModule(task.Name, builder));
            }
            mainBuilder.AppendLine(CustomCloseoutSection);
            // Main runs when the module loads, with no __name__ check.
            mainBuilder.Append("main()");
            return new CodeModuleCollection<PythonModule>(modules);
        }

        internal override string MethodInvocation(LogEntry logEntry, Dictionary<BaseDevice, string> namedDevices, string methodSignature, int indexer)
        {
            var methodInfo = GetMethodInfo(logEntry);
            return Indents(1) + ReturnSignature(methodInfo, indexer) + " = " + GetFullMethodName(methodInfo, logEntry, namedDevices) + "(" + methodSignature + ")";
        }

        internal override string StringDereferencer(Type type, string variableName) => variableName + ".decode('utf-8')";

        internal override string EnumDereferencer(Type type, string variableName) => "Enum.GetName(" + type.Name + ", " + variableName + ")";

        internal override string BooleanDereferencer(string variableName) => "(\"True\" if " + variableName + " else \"False\")";

        internal override string SignedDereferencer(Type type, string variableName) => "(" + TypeName(type, 0) + "(" + variableName + ")).ToString()";

        internal override string UnsignedDereferencer(Type type, string variableName) => "(" + TypeName(type, 0) + "(" + variableName + ")).ToString()";

        internal override string FloatDereferencer(Type type, string variableName) => "(" + TypeName(type, 0) + "(" + variableName + ")).ToString()";

        internal override string TypeName(Type type, object obj) => type.Name;

        internal override string PrimitiveToExplicitValue(Type type, object obj)
        {
            if (obj == null) return "None";
            if (type.IsByRef) type = type.GetElementType();
            // Booleans are wrapped in System.Boolean so .NET overloads receive a .NET bool.
            if ((type == typeof(Boolean)) || (type == typeof(bool)))
                return "Boolean(" + obj.ToString() + ")";
            if (type.IsEnum)
            {
                int i = 0;
                // An enum value with no named member is passed as its number.
                if (int.TryParse(obj.ToString(), out i)) return obj.ToString();
                return Maskable(obj);
            }
            if (IsString(obj))
            {
                string buffString = Encoding.Default.GetString(obj as byte[]).Trim('\0');
                return string.Format("build_str_buff({0}, \"{1}\")", (obj as byte[]).Length, // Buffer Size
                    buffString);                 // String Assignment within buffer
            }
            // Other primitives are wrapped in their .NET type, e.g. Int32(5), so overload
            // resolution sees the exact type.
            return TypeName(type, obj) + "(" + obj.ToString() + ")";
        }

        internal override string AwaitInput(string text) => $"input(\"{text}\")";
        internal override string Print(string printText) => $"print(\"{printText}\")";

        internal override void ReadBinaryFile(StringBuilder builder, string variableName, string fileName, int length, int indents)
        {
            builder.AppendLine(Indents(indents) + "file = open(\"" + fileName + "\", \"rb\")");
            // Reads exactly length bytes and converts them to a list of ints.
            builder.AppendLine(string.Format("{0}{1} = list(file.read({2}))", Indents(indents), variableName, length));
            builder.AppendLine(Indents(indents) + "file.close()");
        }

        internal override string SuccinctArrayInitializer(Type elementType, Array array)
        {
            var arrayOpener = ArrayPrefix(elementType, array);
            var arrayCloser = ArraySuffix(elementType, array);
            if (array.Length == 0) return (arrayOpener + "[]" + arrayCloser);
            // Repeats the first element for the whole array, e.g. Array[Byte]([Byte(0)] * 8); the
            // callers are expected to use this only when every element has the same value.
            return String.Format("{0}[{1}] * {2}{3}", arrayOpener, ToExplicitValue(elementType, string.Empty, array.GetValue(0), 0, 0, PassToArray), array.Length, arrayCloser);
        }

        /// <summary>
        /// One [Type] is written per rank.
        /// </summary>
        internal override string ArrayPrefix(Type elementType, Array array) => "Array" + String.Concat(Enumerable.Repeat("[" + elementType.Name + "]", array.Rank)) + "(";

        internal override string ArrayOpener() => "[ ";

        internal override string ArrayCloser() => " ]";

        internal override string ArraySuffix(Type elementType, Array array) => ")";

        internal override string Null() => "None";

        internal override string ForLoop(string indexerVariableName, int start, int end)
        {
            return $"for {indexerVariableName} in range({start}, {end}):";
        }

        internal override string CloseLoop(int indents)
        {
            // Python blocks end by indentation, so no closing text is emitted.
            return string.Empty;
        }
    }
}
