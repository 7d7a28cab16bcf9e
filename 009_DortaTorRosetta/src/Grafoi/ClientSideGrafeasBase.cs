/*
 * Serves as the abstract base for generators that turn a logged procedure into client-side script
 * text. It finds the assemblies and namespaces a log needs by walking each call's context object
 * and every argument value. Typed-language pieces (type declarations, pass prefixes, brackets,
 * line suffixes) are blanked, so output reads as untyped script. It also writes the code that
 * prints each returned value back, with a generated loop for arrays. Subclasses supply includes,
 * task declaration and invocation, loop syntax and the print command; the constructor binds a
 * client-side prior-initialization discriminator to this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.CodeBuilderTypes;


namespace DortaTor.Rosetta.Grafoi {

	public abstract class ClientSideGrafeasBase : GrafeasBase {

		/// <summary>
		/// Folder of the assembly holding this class, with backslashes turned to forward slashes
		/// and a trailing slash added, so callers can append file names directly.
		/// </summary>
		public static string INSTALL_DIRECTORY = Path.GetDirectoryName(typeof(ClientSideGrafeasBase).Assembly.Location).Replace('\\', '/') + "/";

		protected IClientConnectionCodeProvider connectionCodeProvider;

		public DotNetVersion ClientDLLsDotNetVersion { get; set; }

		public IClientConnectionCodeProvider ConnectionCodeProvider {
			get { return connectionCodeProvider; }
			set {
				// Null is refused on assignment, but the backing field stays null until something
				// is assigned.
				ExceptionHelpers.AssertNotNull(value, nameof(ConnectionCodeProvider));
				connectionCodeProvider = value;
			}
		}


		/// <summary>
		/// Default names for the connection file and its connect and closeout functions; subclasses
		/// may override them.
		/// </summary>
		public virtual string ConnectionFileName { get; set; } = "connect";
		public virtual string ConnectionConnectFunctionName { get; set; } = "connect";
		public virtual string ConnectionCloseoutFunctionName { get; set; } = "finish";

		public ClientSideGrafeasBase() {
			PriorInitializationDiscriminator = new ClientSidePriorInitializationDiscriminator(this);
		}

		protected abstract void WriteIncludes(ProcedureCallCodeBuilder builder, HashSet<Assembly> assemblies);

		protected abstract void WriteDeclareTask(ProcedureCallCodeBuilder taskBuilder, ICodeTask task, Dictionary<object, string> namedDevices);

		protected override void WriteIncludes(ICodeTask task, ProcedureCallCodeBuilder builder, object standAloneObject) {
			WriteIncludes(builder, AllAssembliesRequiredByObject(standAloneObject));
		}

		/// <summary>
		/// Falls back to the install folder when the sequence is empty or every assembly's full
		/// name contains "System". Otherwise the first other assembly in enumeration order wins, so
		/// with a HashSet the choice follows set order.
		/// </summary>
		protected string GetClientDirectory(IEnumerable<Assembly> assemblies) {
			var directory = INSTALL_DIRECTORY;
			var assembly = assemblies.FirstOrDefault(a => !a.FullName.Contains("System"));
			if (assembly != null) {
				directory = Path.GetDirectoryName(assembly.Location).Replace('\\', '/') + "/";
			}
			return directory;
		}

		protected override bool IsViable(IMethodInvocationLogEntry methodInvocation, Dictionary<object, string> namedDevices) {
			// A call is treated as not viable when its contextualized text begins with ".", so
			// such calls are filtered out.
			return !ContextualizeMethod(methodInvocation, namedDevices).StartsWith(".");
		}

		public virtual string GetMethodName(MethodInfo method) {
			return method.Name;
		}

		protected virtual string ContextualizeMethod(IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices) {
			return ContextObjectProvider.ContextualizeMethod(this, logEntry, namedDevices);
		}

		/// <summary>
		/// The variables a call's results go to: its return value (when it has one), then each
		/// parameter it hands back, joined by ", ".
		/// </summary>
		protected virtual string ReturnSignature(ICodeTask task, IMethodInvocationLogEntry logEntry, int indexer) {
			// The return-value name comes first, followed by returned parameters in declaration
			// order. For example, a non-void method with one out parameter yields two names joined
			// as "a, b".
			var names = new List<string>();
			if (logEntry.Method.ReturnType != typeof(void))
				names.Add(VariableNameProvider.MethodParameterVariableName(task, logEntry, logEntry.Method.ReturnParameter, null, indexer));
			names.AddRange(logEntry.Method.GetParameters().Where(parameter => ParameterIsReturned(logEntry.Method, parameter))
				.Select(parameter => MethodParameterVariableName(task, logEntry, parameter, logEntry.ArgumentsBefore[parameter], false, indexer)));
			return string.Join(", ", names);
		}

		protected virtual bool ParameterIsReturned(MethodInfo method, ParameterInfo parameter) {
			// Out parameters and C# ref parameters are both handed back to the caller's variables.
			return ParameterDirectionProvider.IsOutParameter(parameter) || IsCsRefParameter(parameter);
		}

		/// <summary>
		/// Null gives an empty set. An object adds its own assembly unless its type lies in the
		/// namespace of ushort. Class instances recurse through each field value, and arrays
		/// recurse through all their elements; duplicates collapse in the final HashSet.
		/// </summary>
		protected HashSet<Assembly> AllAssembliesRequiredByObject(object obj) {
			var assemblies = new List<Assembly>();
			if (obj != null) {
				if (obj.GetType().Namespace != typeof(ushort).Namespace) {
					assemblies.Add(obj.GetType().Assembly);
				}
				if (obj.GetType().IsClass) {
					foreach (var field in StructFieldProvider.FieldEnumerator(obj)) {
						assemblies.AddRange(AllAssembliesRequiredByObject(field.GetValue(obj)));
					}
				}
				if (obj is Array array) {
					assemblies.AddRange(array.AllElements().SelectMany(AllAssembliesRequiredByObject));
				}
			}
			return new HashSet<Assembly>(assemblies);
		}

		protected HashSet<Assembly> AllAssembliesUsedInLog(ICodeTask task) {
			var assemblies = new HashSet<Assembly>();
			// Each logged call contributes the assembly of its execution context's type plus the
			// assemblies needed by every argument's value before the call.
			foreach (var methodInvocation in FlattenAsNeeded(task.Procedure).OfType<IMethodInvocationLogEntry>()) {
				var methodAssemblies = new HashSet<Assembly> { methodInvocation.ExecutionContext.GetType().Assembly };
				foreach (var arg in methodInvocation.ArgumentsBefore) {
					foreach (var assembly in AllAssembliesRequiredByObject(arg.Value)) {
						assemblies.Add(assembly);
					}
				}
				assemblies.UnionWith(methodAssemblies);
			}
			assemblies.RemoveWhere(assembly => assembly.ExportedTypes.Contains(typeof(int))); //removing mscorlib from this set because it contains so many basic types
			return assemblies;
		}

		protected HashSet<Assembly> AllAssembliesUsedInMultipleLogs(IEnumerable<ICodeTask> tasks) {
			return new HashSet<Assembly>(tasks.SelectMany(task => {
				return AllAssembliesUsedInLog(task);
			}));
		}

		protected IEnumerable<string> AllNamespacesInAssemblies(IEnumerable<Assembly> assemblies) {
			// Distinct namespaces of every exported type across the given assemblies.
			return new HashSet<string>(assemblies.SelectMany(assembly => assembly.ExportedTypes.Select(type => type.Namespace)));
		}

		protected string DevicesToSignature(ICodeTask task, Dictionary<object, string> namedDevices) {
			// Blank signature elements are dropped before joining, so a context object without one
			// leaves no empty slot between commas.
			return string.Join(", ", AllParentContextObjectsInLog(task).Select(contextObject => DeviceContextInitializationProvider.GetSignatureElementForDevice(this, contextObject, ContextObjectVariableName(contextObject, namedDevices))).Where(x => !string.IsNullOrWhiteSpace(x)));
		}

		protected virtual string DevicesToInvocation(ICodeTask task, Dictionary<object, string> namedDevices) {
			// Uses the same context-object order as DevicesToSignature, so invocation arguments
			// line up with the signature.
			return string.Join(", ", AllParentContextObjectsInLog(task).Select(contextObject => ContextObjectVariableName(contextObject, namedDevices)).Where(x => !string.IsNullOrWhiteSpace(x)));
		}

		protected override string FieldInitializer(string fieldName, string fieldValue) {
			return fieldValue;
		}

		protected override string BinaryFileInitializer(Array array) {
			// Byte arrays are written inline as a succinct array literal after " = ".
			return " = " + SuccinctArrayInitializer(array, typeof(byte), 0, b => "");
		}

		protected override string PassToMethodPrefix(ParameterInfo parameterInfo, object obj) {
			return string.Empty;
		}

		protected override string PassToStructPrefix(FieldInfo fieldInfo, object obj) {
			return string.Empty;
		}

		protected override string TypeDeclaration(Type type, object obj) {
			return string.Empty;
		}

		protected override string DeclaringBrackets(Type type, object obj) {
			return string.Empty;
		}

		protected override string EnumFromTypeAndName(Type type, string valueName) {
			// Enum values are written as TypeName.ValueName.
			return TypeName(type, null) + "." + valueName;
		}

		protected override string StructOpener(Type type, object obj) {
			// Structs are written as constructor-style calls, TypeName( ... ), closed by
			// StructCloser.
			return TypeName(type, obj) + "(";
		}

		protected override string StructCloser(int indents) {
			return ")";
		}

		protected override string LineSuffix() {
			return string.Empty;
		}

		protected abstract string PrintCommand { get; }

		protected override string PrintStringConcatenator { get; } = " + ";
		protected virtual string PrintFStringVariableName { get; } = "printStr";

		/// <summary>
		/// Writes one print statement of the form: method name, "parameter 'p' read back as '", the
		/// value, then "'\n". Arrays are first accumulated into a string variable, and the lines go
		/// into a single appended Print snippet.
		/// </summary>
		protected override void WritePrintF(ICodeTask task, ProcedureCallCodeBuilder builder, IMethodInvocationLogEntry logEntry, Func<bool, string> variableName, ParameterInfo parameter, object obj, int indexer, int indents) {
			var builtString = new StringBuilder();
			Type type = parameter.ParameterTypeNotByRef();
			string endLiteral = "'\\n\")" + LineSuffix();
			string start = PrintCommand + "(\"" + GetMethodName(logEntry.Method) + " parameter '" + parameter.Name + "' read back as '";
			if (IsArray(type, obj) && obj is Array array) {
				if (array.Length == 0) {
					builtString.AppendLine("[ ]" + endLiteral);
				} else {
					string mainvariableStr = variableName.Invoke(false);
					string indexStr = mainvariableStr + ArrayDereference(0);
					// Arrays that are not one-dimensional put a newline before each element's
					// text.
					string concatenator = ArrayShapeDiscriminators.ArrayShapeDiscriminationHelpers.GetArrayShape(array) == ArrayShape.ONE_DIMENSIONAL ? string.Empty : PrintStringConcatenator + "\"\\n\"";
					// Lets subclasses declare the accumulator variable before it is first
					// assigned.
					WriteInitializePrintFStringVariable(builder, indents);
					// Element 0 is added outside the loop so that the loop can prefix each later
					// element with ", ".
					builtString.AppendLine(PrintFStringVariableName + " = \"[ \"" + concatenator + PrintStringConcatenator + Dereference(type.GetElementType(), array.GetValue(0), indexStr) + LineSuffix());
					string indexerVariableName = mainvariableStr + "_indexer";
					// The loop index stands in for every element after the first, so the
					// per-element text is taken from element 1 (element 0 if alone); all elements are assumed to
					// print alike.
					indexStr = mainvariableStr + ArrayDereference(indexerVariableName);
					int j = array.Length > 1 ? 1 : 0;
					// Loop bounds run from 1 to the array length; how the end bound is treated is
					// left to the subclass's ForLoop.
					builtString.AppendLine(ForLoop(indexerVariableName, 1, (obj as Array).Length));
					builtString.AppendLine(Indenter.Indent(1) + PrintFStringVariableName + " = " + PrintFStringVariableName + PrintStringConcatenator + "\", \"" + concatenator + PrintStringConcatenator + Dereference(type.GetElementType(), array.GetValue(j++), indexStr) + LineSuffix());
					builtString.AppendLine(CloseLoop(1));
					// The closing " ]" is added after the loop; the full string then goes into a
					// single print call.
					builtString.AppendLine(PrintFStringVariableName + " = " + PrintFStringVariableName + " + \" ]\"" + LineSuffix());
					builtString.AppendLine(start + "\" + " + PrintFStringVariableName + " + \"" + endLiteral);
				}
			} else {
				string derefStr = Dereference(type, obj, variableName.Invoke(false));
				if (IsStruct(type, obj)) {
					// Struct values are wrapped in parentheses inside the quoted read-back text.
					builtString.AppendLine(start + "(\" + " + derefStr + " + \")" + endLiteral);
				} else {
					builtString.AppendLine(start + "\" + " + derefStr + " + \"" + endLiteral);
				}
			}
			builder.AddCodeSnippet(new CodeSnippet(builtString.ToString(), CodeSnippetType.Print, indents, append: true, comment: "read back and print the function results"));
		}

		/// <summary>
		/// Does nothing by default, for scripts that need no declaration before assigning the
		/// variable.
		/// </summary>
		protected virtual void WriteInitializePrintFStringVariable(ProcedureCallCodeBuilder builder, int indents) {
		}

		public override string StructDereferencer(Type type, object obj, string variableName) {
			// A text field is already a string in the script and joins the text as it is.
			if (obj is string)
				return variableName;
			// For a struct Point with fields X and Y and concatenator " + ", this builds "Point("
			// + X + ", " + Y + ")" as script source, with each field rendered by
			// FieldDereferencer.
			var dereference = "\"" + TypeName(type, obj) + "(\"";
			dereference += PrintStringConcatenator + string.Join(PrintStringConcatenator + "\", \"" + PrintStringConcatenator, StructFieldProvider.FieldEnumerator(obj).Select(fieldInfo => {
				return FieldDereferencer(type, fieldInfo, obj, variableName);
			})) + PrintStringConcatenator;
			dereference += "\")\"";
			return dereference;
		}

		protected abstract string ForLoop(string indexerVariableName, int start, int end);

		protected abstract string CloseLoop(int indents);

		protected virtual string Dimensions(Array array) {
			// One length per rank, in rank order; a 2-by-3 array gives "2, 3".
			return string.Join(", ", Enumerable.Range(0, array.Rank).Select(r => array.GetLength(r)));
		}

		protected abstract void WriteInvokeTask(ProcedureCallCodeBuilder main, ICodeTask task, Dictionary<object, string> namedDevices);

	}

}
