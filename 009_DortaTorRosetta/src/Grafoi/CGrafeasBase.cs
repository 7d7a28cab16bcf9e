/*
 * Turns a recorded procedure of driver calls into C source text. The constructor picks the naming,
 * context and initialization providers. The overrides supply the C pieces the inherited generator
 * asks for: #include lines for each context type, a block of helper macros, and calls that store
 * their result in error_code followed by the error-handler macro. They also write declarations and
 * initializers for arrays, structs and enums, and printf statements that echo parameters.
 * FormatSpecifier and the dereferencers walk a value's fields in the same order, so a format
 * string and its argument list line up. Subclasses reshape the output through the virtual members,
 * such as the prior-initialization rules and the format specifiers.
 */
using DortaTor.Peitho;
using DortaTor.Rosetta.ArrayShapeDiscriminators;
using DortaTor.Rosetta.CodeBuilderTypes;
using DortaTor.Rosetta.CodeProviders;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.NamingConventions;
using DortaTor.Rosetta.SpecialEntries;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace DortaTor.Rosetta.Grafoi
{
    public abstract class CGrafeasBase : GrafeasBase
    {
        internal IServerSideMethodNameProvider serverSideMethodNameProvider;

        [SuppressMessage("ReSharper", "ConstantConditionalAccessQualifier")]
        [SuppressMessage("ReSharper", "HeuristicUnreachableCode")]
        [SuppressMessage("ReSharper", "ConstantNullCoalescingCondition")]
        public override string CustomErrorHandling
        {
            get => base.CustomErrorHandling;
            // The value becomes the body of the AUTOGENERATOR_ERROR_HANDLER #define written by
            // BuildHelperFunctions, so it must fit inside a single macro definition.
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(CustomErrorHandling));

                // Any '#' is refused, including one inside a quoted string or a comment.
                if (value.Contains('#'))
                    throw new ArgumentException($"Invalid custom error handling macro: \n\n'{value}'.\n\nAvoid introducing new preprocessor directives inside the #define.");

                // Each line but the last must end in a backslash after trimming, so trailing
                // spaces or a '\r' from CRLF text are allowed. For example, the three lines "{ \",
                // "log(errorCode); \" and "}" pass, and a single-line value has nothing to check.
                var lineSplit = value.Split('\n');
                if (lineSplit.Where((x, ii) => ii < lineSplit.Length - 1).Select(x => x.Trim()).Where(x => x.EndsWith("\\")).ToArray().Length != lineSplit.Length - 1)
                    throw new ArgumentException($"Invalid custom error handling macro: \n\n'{value}'.\n\nEnsure every macro line ends with a backslash.");

                base.CustomErrorHandling = value;
            }
        }

        /// <summary>
        /// Null is rejected. The client-side provider made in the constructor keeps the instance it
        /// was given at that time.
        /// </summary>
        public IServerSideMethodNameProvider ServerSideMethodNameProvider
        {
            get => serverSideMethodNameProvider;
            set
            {
                ExceptionHelpers.AssertNotNull(value, nameof(ServerSideMethodNameProvider));

                serverSideMethodNameProvider = value;
            }
        }

        /// <summary>
        /// Switches FieldInitializer from designated (.name = value) to positional struct
        /// initializers; it is off by default.
        /// </summary>
        public bool IsoCppCompliant { get; set; }
        /// <summary>
        /// These printf specifiers are used by FormatSpecifier. Enums print in hex, and booleans
        /// use %s because BooleanDereferencer passes the text "true" or "false".
        /// </summary>
        internal virtual string EnumFormatSpecifier { get; } = "%X";
        internal virtual string StringFormatSpecifier { get; } = "%s";
        internal virtual string BooleanFormatSpecifier { get; } = "%s";
        internal virtual string UnsignedFormatSpecifier { get; } = "%lu";
        internal virtual string SignedFormatSpecifier { get; } = "%ld";
        internal virtual string FloatFormatSpecifier { get; } = "%f";
        protected override string PrintStringConcatenator { get; } = ", ";
        protected override string IncludeFileExtension { get; } = "c";

        public CGrafeasBase()
        {
            CommentPrefix = "/* ";
            CommentSuffix = " */";

            // Server-side naming is set first because the client-side provider is built from it.
            ServerSideMethodNameProvider = new StripKayIdServerSideMethodNameProvider(new NamespaceEnumerationProvider());
            ClientSideMethodNameProvider = new DfaClientSideMethodNameProvider(ServerSideMethodNameProvider);
            DeviceContextInitializationProvider = new AssignNullInitializationProvider();
            PriorInitializationDiscriminator = new CPriorInitializationDiscriminator(this);
            ContextObjectProvider = new DeviceContextObjectProvider();
            Indenter = new CodeGeneration.Strings.TabIndenter();

            IsoCppCompliant = false;
        }

        protected override void WriteIncludes(ICodeTask task, ProcedureCallCodeBuilder builder, object standAloneObject)
        {
            // All includes go into one Import snippet.
            var includes = new StringBuilder();
            BuildIncludes(includes, Interfaces(task));
            builder.AddCodeSnippet(new CodeSnippet(includes.ToString(), CodeSnippetType.Import));
        }

        internal virtual void BuildIncludes(StringBuilder builder, HashSet<Type> interfaces)
        {
            var sorted = interfaces.ToList();
            // Sorting by type name gives the same order whatever order the HashSet yields. For
            // example, contexts Pump and Valve produce raldaren_pump.h before raldaren_valve.h.
            sorted.Sort((x, y) => string.Compare(x.Name, y.Name));
            sorted.ForEach(x => builder.AppendFormat("#include \"raldaren_{0}.h\"{1}", x.Name.ToLower(), Environment.NewLine));

            // The custom include text follows the generated lines.
            builder.Append(CustomIncludeSection);
        }

        protected override void WriteIncludeStandAloneModule(ProcedureCallCodeBuilder builder, ICodeTask task, CodeModule module, Func<string> standAloneVariableName,
            Type parameterType, object obj = null)
        {
            // Declares the stand-alone variable as extern so this module can refer to it. For
            // example, a class type Pump gives "extern raldaren_Pump name", plus whatever
            // DeclaringBrackets adds and a semicolon.
            builder.AddCodeSnippet(new CodeSnippet("extern " + TypeName(parameterType, null) + " " + standAloneVariableName() + DeclaringBrackets(parameterType, obj) + ";", CodeSnippetType.Import));
        }

        internal HashSet<Type> Interfaces(ICodeTask task)
        {
            // Collects the distinct runtime types of the contexts that method calls run on, from
            // the flattened procedure; one include is written per type.
            return new HashSet<Type>(FlattenAsNeeded(task.Procedure).OfType<IMethodInvocationLogEntry>().Select(x => x.ExecutionContext.GetType()));
        }

        /// <summary>
        /// Both macros go into one UtilityFunction snippet. AUTOGENERATOR_ERROR_HANDLER expands to
        /// CustomErrorHandling and is used after each method call. READ_BINARY_FILE opens a file
        /// for binary reading and reads into the buffer only when fopen succeeds.
        /// </summary>
        internal virtual void BuildHelperFunctions(ProcedureCallCodeBuilder codeBuilder)
        {
            var builder = new StringBuilder();
            // Doubled braces in these interpolated strings yield single braces in the C text.
            builder.Append($"{Environment.NewLine}#define AUTOGENERATOR_ERROR_HANDLER(errorCode) {CustomErrorHandling}{Environment.NewLine}");
            builder.Append($"{Environment.NewLine}#define READ_BINARY_FILE(filename, buffer) {{ FILE *ptr; ptr = fopen(filename, \"rb\"); if (ptr != NULL) {{ fread(buffer, sizeof(buffer), sizeof(char), ptr); fclose(ptr); }} }}{Environment.NewLine}");
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.UtilityFunction));
        }

        protected override MethodInvocationCodeSnippet MethodInvocation(ICodeTask task, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices, string[] methodSignatureElements, int indexer)
        {
            // Writes "error_code = Name(context, args);" at one indent. The delimiter is dropped
            // when there are no arguments, giving Reset(dev) rather than Reset(dev, ). A concrete
            // writer such as GTestGrafeas declares error_code.
            var methodSignature = string.Join(", ", methodSignatureElements);
            string contextObject = ContextObjectVariableName(logEntry.ExecutionContext, namedDevices);
            string delimiter = string.IsNullOrWhiteSpace(methodSignature) ? "" : ", ";
            return new MethodInvocationCodeSnippet(logEntry.Method, $"{Indents(1)}error_code = {GetServerSideMethodName(logEntry)}({contextObject}{delimiter}{methodSignature});");
        }

        /// <summary>
        /// The server-side name comes from the recorded method id; a call logged without one is
        /// named after its method.
        /// </summary>
        internal string GetServerSideMethodName(IMethodInvocationLogEntry logEntry)
        {
            if (logEntry is RecordedMethodInvocationLogEntry recorded)
                return ServerSideMethodNameProvider.ServerSideMethodName(logEntry.ExecutionContext.GetType(), recorded.MethodId);
            return logEntry.Method.Name;
        }

        protected override void WriteProcedureCall(ICodeTask task, ProcedureCallCodeBuilder builder, Dictionary<object, string> namedDevices, ILogEntry logEntry, int indexer)
        {
            base.WriteProcedureCall(task, builder, namedDevices, logEntry, indexer);
            // Only method calls get the handler macro, which receives the error_code that call
            // just stored; other log entries get no check.
            if (logEntry is IMethodInvocationLogEntry)
                builder.AddCodeSnippet(new CodeSnippet($"{Indents(1)}AUTOGENERATOR_ERROR_HANDLER(error_code){LineSuffix()}", CodeSnippetType.ErrorHandling));
        }

        /// <summary>
        /// Fields marked ByRef always need prior initialization, since PassToStructPrefix passes
        /// them by address. Other fields follow the type rule.
        /// </summary>
        protected virtual bool RequiresPriorInitialization(System.Reflection.FieldInfo fieldInfo, object obj)
        {
            if (IsByRef(fieldInfo))
                return true;
            return RequiresPriorInitialization(fieldInfo.FieldType, obj);
        }

        /// <summary>
        /// Binary files, anything IsStruct accepts, and by-ref types need prior initialization.
        /// </summary>
        protected virtual bool RequiresPriorInitialization(Type type, object obj)
        {
            return IsBinaryFile(type, obj) || IsStruct(type, obj) || type.IsByRef;
        }

        /// <summary>
        /// Parameters add arrays and strings to the type rule.
        /// </summary>
        protected virtual bool RequiresPriorInitialization(System.Reflection.ParameterInfo paramInfo, object obj)
        {
            if (IsArray(paramInfo.ParameterType, obj) || IsString(obj))
                return true;
            return RequiresPriorInitialization(paramInfo.ParameterType, obj);
        }

        /// <summary>
        /// Hands the initialization questions to the writer's own rules.
        /// </summary>
        internal class CPriorInitializationDiscriminator : DefaultPriorInitializationDiscriminator
        {
            /// <summary>
            /// The questions are answered through virtual methods on this instance, so a subclass
            /// such as LegaCGrafeas changes the answers by overriding RequiresPriorInitialization.
            /// Horizontal and vertical array elements both use the type rule.
            /// </summary>
            private readonly CGrafeasBase _cGrafeas;

            public CPriorInitializationDiscriminator(CGrafeasBase grafeas) : base(grafeas)
            {
                _cGrafeas = grafeas;
            }

            public override bool MethodParameterRequiresPriorInitialization(ParameterInfo paramInfo, object obj) => _cGrafeas.RequiresPriorInitialization(paramInfo, obj);

            public override bool StructFieldRequiresPriorInitialization(FieldInfo fieldInfo, object obj) => _cGrafeas.RequiresPriorInitialization(fieldInfo, obj);

            public override bool HorizontalArrayElementRequiresPriorInitialization(Type type, object obj) => _cGrafeas.RequiresPriorInitialization(type, obj);

            public override bool VerticalArrayElementRequiresPriorInitialization(Type type, object obj) => _cGrafeas.RequiresPriorInitialization(type, obj);
        }

        protected override string AwaitInput(string text)
        {
            // Prints the prompt, then getchar() on the next line waits until a character is read.
            return $"{Print(text)}{Environment.NewLine}{Indents(1)}getchar();";
        }

        protected override string Print(string printText)
        {
            // The text is passed as the argument of "%s", so any percent sign in it prints as
            // written. The text goes into the literal unchanged.
            return $"printf(\"%s\", \"{printText}\");";
        }

        /// <summary>
        /// Structs and by-ref parameters are passed by address, for example &amp;config; everything
        /// else is passed by value.
        /// </summary>
        protected override string PassToMethodPrefix(ParameterInfo parameterInfo, object obj)
        {
            var type = parameterInfo.ParameterType;
            if (type.IsByRef || IsStruct(type))
                return "&";

            return string.Empty;
        }

        /// <summary>
        /// Returns false for a null field instead of throwing.
        /// </summary>
        internal static bool IsByRef(System.Reflection.FieldInfo fieldInfo)
        {
            return null != fieldInfo && Attribute.IsDefined(fieldInfo, typeof(ByRefAttribute));
        }

        /// <summary>
        /// A ByRef-marked field takes the address of its value inside a struct initializer.
        /// </summary>
        protected override string PassToStructPrefix(System.Reflection.FieldInfo fieldInfo, object obj)
        {
            if (IsByRef(fieldInfo))
                return "&";

            return string.Empty;
        }

        protected override string TypeDeclaration(Type type, object obj)
        {
            // Returns the type name plus a separating space; brackets come from DeclaringBrackets
            // after the variable name.
            return TypeName(type, obj) + " ";
        }

        /// <summary>
        /// Succinct arrays get their length because SuccinctArrayInitializer writes only { 0 },
        /// which cannot size the array; a 4-element array gives [4]. Other arrays give [] and take
        /// their size from the full initializer.
        /// </summary>
        protected override string DeclaringBrackets(Type type, object obj)
        {
            if (IsSuccinctArray(type, obj) && !IsString(obj))
                return $"[{(obj as Array).Length}]";
            if (IsArray(type, obj))
                return "[]";
            else
                return string.Empty;
        }

        /// <summary>
        /// An array written with the succinct initializer: a trivial one, or one laid out
        /// vertically.
        /// </summary>
        internal bool IsSuccinctArray(Type type, object obj)
        {
            // A by-ref array is unwrapped first, so ref parameters are judged by their array type.
            if (type.IsByRef) type = type.GetElementType();
            return IsArray(type, obj) && obj is Array array && (IsTrivialArray(array) || ArrayShapes.Vertical == GetArrayShape(array, type.GetElementType()));
        }

        internal bool IsStruct(Type type)
        {
            // Matches class types other than arrays; a by-ref type counts only when its element
            // type is a class.
            return type.IsClass && !type.IsArray && (!type.IsByRef || type.GetElementType().IsClass);
        }

        public override string TypeName(Type type, object obj)
        {
            // Strings are byte arrays read as text and become char, with the brackets added by
            // DeclaringBrackets. Only one array or by-ref level is removed, leaving the element
            // type.
            if (null != obj && IsString(obj))
                return "char";
            else if (type.IsArray)
                type = type.GetElementType();
            else if (type.IsByRef)
                type = type.GetElementType();

            // Classes and enums map to the driver's raldaren_ types, e.g. Foo becomes raldaren_Foo. Other
            // primitives become <name>_t, e.g. UInt32 becomes uint32_t.
            if (type.IsClass || type.IsEnum)
                return "raldaren_" + type.Name;
            else if (typeof(byte) == type)
                return "uint8_t";
            else if (typeof(sbyte) == type)
                return "int8_t";
            else if (typeof(float) == type)
                return "float";
            else if (typeof(double) == type)
                return "double";
            else
                return type.Name.ToLower() + "_t";
        }

        /// <summary>
        /// Builds the printf format for one value, recursing into arrays and struct fields. The
        /// indents argument sets how many \t escapes come before each struct field in the printed
        /// output.
        /// </summary>
        internal virtual string FormatSpecifier(Type type, object obj, int indents = 2)
        {
            if (IsString(obj) || obj is string)
                return StringFormatSpecifier;
            else if (type.IsArray)
                return ArrayOpener() + " " + string.Join(", ", Enumerable.Repeat(FormatSpecifier(type.GetElementType(), null, indents), (obj as Array).Length)) + " " + ArrayCloser();
            else if (type.IsByRef)
                type = type.GetElementType();

            if (type.IsEnum)
                return EnumFormatSpecifier;
            else if (typeof(bool) == type)
                return BooleanFormatSpecifier;
            else if (type.IsClass)
            {
                // \n and \t are written as escape sequences because the result sits inside a C
                // string literal.
                var intentation = string.Concat(Enumerable.Repeat("\\t", indents));
                // Fields come from StructFieldProvider.FieldEnumerator, as in StructDereferencer,
                // so each specifier meets its argument. For example, a struct with uint A and bool
                // B at indents 2 gives {\n\t\tA: %lu, \n\t\tB: %s\n}.
                return StructOpener(type, obj) + "\\n" + intentation + string.Join(", \\n" + intentation, StructFieldProvider.FieldEnumerator(obj).Select(fieldInfo => fieldInfo.Name + ": " + FormatSpecifier(fieldInfo.FieldType, fieldInfo.GetValue(obj), indents + 1))) + "\\n" + StructCloser(0);
            }
            else if (unsigned.Contains(type))
                return UnsignedFormatSpecifier;
            else if (signed.Contains(type))
                return SignedFormatSpecifier;
            else if (fltPnt.Contains(type))
                return FloatFormatSpecifier;
            else
                return "%n";
        }

        protected override void WritePrintF(ICodeTask task, ProcedureCallCodeBuilder codeBuilder, IMethodInvocationLogEntry logEntry, Func<bool, string> variableName, ParameterInfo parameter, object obj, int indexer, int indents)
        {
            var builder = new StringBuilder();
            var type = parameter.ParameterTypeNotByRef();
            var basename = parameter.Name;
            string fullParameterName = variableName(false);
            
            // This literal is left open. The array branch closes it at once, and the scalar branch
            // appends the specifier and the arguments.
            builder.Append($"{Indents(1)}printf(\"{GetServerSideMethodName(logEntry)} parameter '{basename}' read back as '");
            if (IsArray(type, obj) && !IsString(obj))
            {
                Array array = obj as Array;

                // An empty array prints "{ }" in this same statement, with no loop.
                if (0 == array.Length)
                {
                    builder.AppendLine("{ }'\");");
                    codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.Print));
                    return;
                }

                builder.AppendLine("\");");
                // Every element uses the specifier worked out from element 0.
                string repeatedLine = FormatSpecifier(type.GetElementType(), array.GetValue(0));
                // Element 0 is printed with the opening brace so the loop can put ", " before each
                // later element. Three elements print as { a, b, c }.
                builder.AppendLine($"{Indents(1)}printf(\"{{ {repeatedLine}\", {fullParameterName}[0]);");
                // A single element needs no loop.
                if (1 < array.Length)
                {
                    // The counter is named after the parameter, for example values_indexer, and is
                    // declared with TypeName(int), which is int32_t. The loop bound is the array
                    // length at generation time.
                    string arrayIndexer = fullParameterName + "_indexer";
                    builder.AppendLine($"{Indents(1)}{TypeName(typeof(int), null)} {arrayIndexer} = 1;");
                    builder.AppendLine($"{Indents(1)}for ({arrayIndexer} = 1; {arrayIndexer} < {(obj as Array).Length}; {arrayIndexer}++)");
                    builder.AppendLine($"{Indents(1)}{{");
                    builder.AppendLine($"{Indents(2)}printf(\", {repeatedLine}\", {fullParameterName}[{arrayIndexer}]);");
                    builder.AppendLine($"{Indents(1)}}}");
                }

                builder.AppendLine($"{Indents(1)}printf(\" }}\\n\");");
                codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.Print));
                return;
            }

            // Scalars and structs fit in one statement. Dereference supplies the argument list,
            // which for a struct has one argument per field.
            builder.AppendLine(FormatSpecifier(type, obj) + "' \\n\", " + Dereference(type, obj, fullParameterName) + ");");
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.Print));
        }

        protected override string PrimitiveToExplicitValue(Type type, object obj)
        {
            if (type.IsEnum)
            {
                int num = 0;

                // A value with no named member prints as a number, so it is cast to the enum type.
                // Named flags print as an OR of RALDAREN_ constants, e.g. "A, B" becomes "RALDAREN_A |
                // RALDAREN_B".
                if (int.TryParse(obj.ToString(), out num))
                    return $"(raldaren_{obj.GetType().Name}) {obj}";

                return string.Join(" | ", obj.ToString().Split(',').Select(x => "RALDAREN_" + x.Trim()));
            }
            else if (typeof(bool) == type)
                return obj.ToString().ToLower();

            return obj.ToString();
        }

        /// <summary>
        /// Byte arrays taken for text are written as character arrays.
        /// </summary>
        protected override string ToExplicitValue(Type type, Func<bool, string> variableName, object obj, int indexer, int indents, Func<Func<bool, string>, Type, object, int, int, string> passToArray)
        {
            if (IsString(obj))
                return StringToExplicitValue(type, obj);
            return base.ToExplicitValue(type, variableName, obj, indexer, indents, passToArray);
        }

        /// <summary>
        /// Only byte[] values can be written as strings; anything else throws.
        /// </summary>
        protected virtual string StringToExplicitValue(Type type, object obj)
        {
            var asBytes = obj as byte[];

            if (null == asBytes)
                throw new Exception($"Tried to write {obj} as string. Object was type {type.FullName} but must be byte array.");

            // Every byte becomes an escaped char literal, NUL bytes included, e.g. {65,0}
            // becomes { 'A', '\0' }.
            string value = $"{{ {string.Join(", ", asBytes.Select(x => (char)x).Select(CharLiteral))} }}";

            return value;
        }

        /// <summary>
        /// Escapes the characters that would break or change a C char literal. Every other
        /// character is quoted as is, so A becomes 'A'.
        /// </summary>
        private static string CharLiteral(char c)
        {
            switch (c)
            {
                case '\0': return "'\\0'";
                case '\\': return "'\\\\'";
                case '\'': return "'\\''";
                case '\n': return "'\\n'";
                case '\r': return "'\\r'";
                case '\t': return "'\\t'";
                default: return $"'{c}'";
            }
        }

        /// <summary>
        /// Each field goes on its own line at two indents. The compliant form drops the field name,
        /// so values must follow declaration order; a count of 4 gives "4" instead of ".count = 4".
        /// </summary>
        protected override string FieldInitializer(string fieldName, string fieldValue)
        {
            if (IsoCppCompliant)
                return Environment.NewLine + Indents(2) + fieldValue;
            return Environment.NewLine + Indents(2) + "." + fieldName + " = " + fieldValue;
        }
        /// <summary>
        /// Always throws, so any path that reads a binary file into a variable stops here.
        /// </summary>
        protected override void WriteReadBinaryFile(ProcedureCallCodeBuilder builder, string variableName, string fileName, int length, int indents)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// C has no binary-file initializer; WriteReadBinaryFile refuses first.
        /// </summary>
        protected override string BinaryFileInitializer(Array array)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// C zero-fills elements that are not listed, so "{ 0 }" clears the whole array; the length
        /// comes from DeclaringBrackets.
        /// </summary>
        protected override string SuccinctArrayInitializer(Array array, Type elementType, object defaultValue, Func<bool, string> defaultVariableName)
        {
            return "{ 0 }";
        }

        protected override string ArrayPrefix(Type elementType, Array array)
        {
            return string.Empty;
        }

        /// <summary>
        /// Also frames array formats in FormatSpecifier.
        /// </summary>
        protected override string ArrayOpener()
        {
            return "{ ";
        }

        protected override string ArrayCloser()
        {
            return " }";
        }

        protected override string ArraySuffix(Type elementType, Array array)
        {
            return string.Empty;
        }

        /// <summary>
        /// A null name yields an empty string rather than null.
        /// </summary>
        protected override string StringDereferencer(Type type, string variableName)
        {
            return variableName ?? "";
        }

        protected override string EnumDereferencer(Type type, string variableName)
        {
            // Enums are passed as their integer value, which EnumFormatSpecifier prints in hex.
            return variableName ?? "";
        }

        protected override string BooleanDereferencer(string variableName)
        {
            // Passes the text "true" or "false" to match the %s in BooleanFormatSpecifier.
            return "(" + variableName + " ? \"true\" : \"false\")";
        }

        /// <summary>
        /// Indices go in brackets one after another, e.g. [1][2].
        /// </summary>
        protected override string ArrayDereference(params string[] indices)
        {
            return string.Concat(indices.Select(index => "[" + index + "]"));
        }

        protected virtual string StructPrefix(Type type, object obj)
        {
            return string.Empty;
        }

        protected override string StructOpener(Type type, object obj)
        {
            return "{";
        }

        /// <summary>
        /// Indents are ignored; FormatSpecifier passes 0.
        /// </summary>
        protected override string StructCloser(int indents)
        {
            return "}";
        }

        /// <summary>
        /// Members are reached with a dot, so a struct is printed field by field.
        /// </summary>
        public override string StructDereferencer(Type type, object obj, string variableName)
        {
            if (obj is string)
                return StringDereferencer(type, variableName);
            return string.Join(", ", StructFieldProvider.FieldEnumerator(obj).Select(fieldInfo => Dereference(fieldInfo.FieldType, fieldInfo.GetValue(obj), FieldDereferencer(fieldInfo, variableName))));
        }

        /// <summary>
        /// The enum type is not part of the name, matching the flag names from
        /// PrimitiveToExplicitValue, for example RALDAREN_Ready.
        /// </summary>
        protected override string EnumFromTypeAndName(Type type, string valueName)
        {
            return "RALDAREN_" + valueName;
        }

        protected override string NoncompliantEnumToExplicitValue(Type type, object obj)
        {
            // The value is cast from its 64-bit integer form, so 7 gives (raldaren_Mode) 7.
            return $"(raldaren_{type.Name}) {Convert.ToInt64(obj)}";
        }
        protected override string LineSuffix()
        {
            // Ends statements, including the handler line written after each call.
            return ";";
        }
        protected override string Null(Type type, object obj)
        {
            // Every null value is written as NULL, whatever its type.
            return "NULL";
        }
    }
}
