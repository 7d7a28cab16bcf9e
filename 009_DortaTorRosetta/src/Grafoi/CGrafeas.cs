/*
 * Turns recorded tasks into C source. BuildModule makes one standalone function by running
 * WriteContext, then WriteProcedureCalls, then WriteCloseoutContext on a single scoped builder.
 * BuildTaskModules makes a main module plus, for each task, a header with a prototype and a body
 * file; main calls each task function with the device contexts it owns. Both build methods call
 * CleanSlate first. Device names come from GetNamedDevices over the task logs, and the shared
 * objectStore is reset for each task header.
 */
using DortaTor.EvalClient;
using DortaTor.Rosetta.CodeBuilderTypes;
using DortaTor.Rosetta.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DortaTor.Rosetta.Grafoi
{
	public class CGrafeas : CGrafeasBase, IProceduralGrafeas, ITasksGrafeas<CModule>
	{
		public CGrafeas() : base()
		{
			// Stores a C snippet that returns at once when errorCode is nonzero.
			CustomErrorHandling = "if (0 != errorCode) { return errorCode; }";
		}

		/// <summary>
		/// Writes the start of a standalone C function for one task, up to its opening brace and
		/// device contexts; WriteCloseoutContext supplies the end.
		/// </summary>
		public override void WriteContext(ICodeTask task, ProcedureCallCodeBuilder sb, Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
		{
			WriteDocumentationHeader(sb);
			var interfaces = Interfaces(task);
			BuildIncludes(sb, interfaces);
			WriteStandAlones(sb, task, namedDevices);
			BuildHelperFunctions(sb);

			var opener = new StringBuilder();
			opener.AppendLine();
			opener.AppendLine("int " + task.Name + "()");
			opener.AppendLine("{");
			// Each generated function opens with error_code set to zero; WriteCloseoutContext
			// later returns it.
			opener.AppendLine("\tint32_t error_code = 0;" + Environment.NewLine);
			sb.AddCodeSnippet(new CodeSnippet(opener.ToString(), CodeSnippetType.MainMethodDefinition));
			WriteDeviceContexts(sb, namedDevices);
		}

		public virtual CodeModule BuildModule(ICodeTask task)
		{
			CleanSlate();
			ProcedureCallCodeBuilder sb;
			using (CreateNewScopedProcedureCallCodeBuilder(out sb))
			{
				// Names are built once here, so the procedure calls use the same device names as
				// the context.
				Dictionary<object, string> namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));

				WriteContext(task, sb, namedDevices);
				WriteProcedureCalls(sb, task, namedDevices);
				WriteCloseoutContext(task, sb);
			}

			// A standalone module has no header, only the body builder.
			return new CModule(task.Name, null, sb);
		}

		public override void WriteCloseoutContext(ICodeTask task, ProcedureCallCodeBuilder builder)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(CustomCloseoutSection);
			sb.AppendLine("\treturn error_code;");
			sb.AppendLine("}");

			builder.AddCodeSnippet(new CodeSnippet(sb.ToString(), CodeSnippetType.MainMethodCloseout));
		}

		/// <summary>
		/// Writes the includes as one snippet, ahead of everything but the documentation header.
		/// </summary>
		internal void BuildIncludes(ProcedureCallCodeBuilder builder, HashSet<Type> interfaces)
		{
			var includes = new StringBuilder();
			BuildIncludes(includes, interfaces);
			builder.AddCodeSnippet(new CodeSnippet(includes.ToString(), CodeSnippetType.Import));
		}

		public virtual CodeModuleCollection<CModule> BuildTaskModules(IEnumerable<ICodeTask> tasks)
		{
			CleanSlate();
			var modules = new List<CModule>();

			var main = CreateNewProcedureCallCodeBuilder();
			modules.Add(new CModule("main", null, main));
			WriteDocumentationHeader(main);
			var mainIncludes = new StringBuilder();
			// One include per task header gives main the prototype of every function it calls.
			tasks.ToList().ForEach(x => mainIncludes.AppendLine($"#include \"{x.Name}.h\""));
			mainIncludes.AppendLine(CustomIncludeSection);
			main.AddCodeSnippet(new CodeSnippet(mainIncludes.ToString(), CodeSnippetType.Import));
			var mainOpener = new StringBuilder();
			mainOpener.AppendLine();
			mainOpener.AppendLine("int main()");
			mainOpener.AppendLine("{");
			mainOpener.AppendLine($"\tint32_t error_code = 0;{ Environment.NewLine}");
			main.AddCodeSnippet(new CodeSnippet(mainOpener.ToString(), CodeSnippetType.MainMethodDefinition));

			// Devices are named across all task logs together, so main declares each device
			// context once and passes the same names to every call.
			var namedDevices = GetNamedDevices(AllParentContextObjectsInMultipleLogs(tasks));
			WriteDeviceContexts(main, namedDevices);

			foreach (var task in tasks)
			{
				// Clear the context object store for each header so that the same object isn't declared multiple times.
				this.objectStore = new Dictionary<object, string>();

				var header = CreateNewProcedureCallCodeBuilder();
				WriteDocumentationHeader(header);
				var guard = new StringBuilder();
				guard.AppendLine($"#ifndef _{task.Name.ToUpperInvariant()}_H_");
				guard.AppendLine($"#define _{task.Name.ToUpperInvariant()}_H_");
				guard.AppendLine();
				guard.AppendLine("#ifdef __cplusplus");
				guard.AppendLine("extern \"C\" {");
				guard.AppendLine("#endif");
				header.AddCodeSnippet(new CodeSnippet(guard.ToString(), CodeSnippetType.Import));

				var interfaces = Interfaces(task);
				// Here namedDevices is replaced by this task's devices only, so each task's
				// parameters are just the devices its own log touches.
				namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));

				// The call arguments and the typed signature both enumerate the same unchanged
				// dictionary, so their order matches; devices dev0 and dev1 give "error_code =
				// T(dev0, dev1);".
				var inputList = string.Join(", ", namedDevices.Values);
				var argsWithTypes = string.Join(", ", namedDevices.ToList().Select(x => DeviceContextInitializationProvider.GetSignatureElementForDevice(this, x.Key, x.Value)));

				// Call the sub-procedures passing in the device contexts
				var call = new StringBuilder();
				call.AppendFormat("\terror_code = {0}({1});{2}", task.Name, inputList, Environment.NewLine + Environment.NewLine);
				// Each task call in main is followed by the AUTOGENERATOR_ERROR_HANDLER macro
				// applied to error_code.
				call.AppendLine("\tAUTOGENERATOR_ERROR_HANDLER(error_code);" + Environment.NewLine);
				main.AddCodeSnippet(new CodeSnippet(call.ToString(), CodeSnippetType.MainMethodInvocation));

				BuildIncludes(header, interfaces);

				WriteStandAlones(header, task, namedDevices);
				BuildHelperFunctions(header);

				//! Create individual headers for each context, taking in that device's context object type as an argument
				var prototype = new StringBuilder();
				prototype.AppendLine();
				// Ends the extern "C" block and the include guard opened at the top of the header,
				// so this snippet must stay last in the header.
				prototype.AppendFormat("int {0}({1});{2}", task.Name, argsWithTypes, Environment.NewLine + Environment.NewLine);

				prototype.AppendLine("#ifdef __cplusplus");
				prototype.AppendLine("}");
				prototype.AppendLine("#endif");
				prototype.AppendLine();
				prototype.AppendLine("#endif");
				header.AddCodeSnippet(new CodeSnippet(prototype.ToString(), CodeSnippetType.MethodDefinition));

				var body = CreateNewProcedureCallCodeBuilder();

				WriteDocumentationHeader(body);
				body.AddCodeSnippet(new CodeSnippet($"#include \"{task.Name}.h\"", CodeSnippetType.Import));
				var bodyOpener = new StringBuilder();
				bodyOpener.AppendLine();
				// The body uses the same argsWithTypes as the prototype, so declaration and
				// definition agree.
				bodyOpener.AppendFormat("int {0}({1}){2}", task.Name, argsWithTypes, Environment.NewLine);
				bodyOpener.AppendLine("{");
				bodyOpener.AppendLine($"\tint32_t error_code = 0;{Environment.NewLine}");
				body.AddCodeSnippet(new CodeSnippet(bodyOpener.ToString(), CodeSnippetType.MainMethodDefinition));

				WriteProcedureCalls(body, task, namedDevices);
				WriteCloseoutContext(task, body);

				modules.Add(new CModule(task.Name, header, body));
			}

			// Main is closed only after every task call has been added; the task argument is not
			// read by WriteCloseoutContext.
			WriteCloseoutContext(null, main);

			return new CodeModuleCollection<CModule>(modules);
		}
	}
}
