using DortaTor.EvalClient;
using DortaTor.Rosetta.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DortaTor.Rosetta.Grafoi
{
	public class CGrafeas : CGrafeasBase, IProceduralGrafeas, ITasksGrafeas<CModule>
	{
		public CGrafeas() : base()
		{
			CustomErrorHandling = "if (0 != errorCode) { return errorCode; }";
		}

		/// <summary>
		/// Writes the start of a standalone C function for one task, up to its opening brace and
		/// device contexts; CloseoutContext supplies the end.
		/// </summary>
		public override StringBuilder SetContext(CodeTask task)
		{
			StringBuilder sb = new StringBuilder();

			BuildDocumentationHeader(sb);
			var interfaces = Interfaces(task);
			var namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));
			BuildIncludes(sb, interfaces);
			BuildStandAlones(sb, task, namedDevices);
			BuildHelperFunctions(sb);

			sb.AppendLine();

			sb.AppendLine("int " + task.Name + "()");
			sb.AppendLine("{");
			sb.AppendLine("\tint32_t error_code = 0;" + Environment.NewLine);
			BuildDeviceContexts(sb, namedDevices);

			return sb;
		}

		public virtual CodeModule BuildModule(CodeTask task)
		{
			StringBuilder sb = SetContext(task);

			// Names are built again here with the same call so the procedure calls use the same
			// device names as SetContext.
			Dictionary<BaseDevice, string> namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));

			BuildProcedureCalls(sb, task, namedDevices);

			sb.Append(CloseoutContext(task));

			return new CModule(task.Name, null, sb);
		}

		public override string CloseoutContext(CodeTask task)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(CustomCloseoutSection);
			sb.AppendLine("\treturn error_code;");
			sb.AppendLine("}");

			return sb.ToString();
		}

		/// <summary>
		/// The first module is main, which declares every device across all tasks and calls each
		/// task in order; each task then gets its own header and body module.
		/// </summary>
		public virtual CodeModuleCollection<CModule> BuildTaskModules(IEnumerable<CodeTask> tasks)
		{
			var modules = new List<CModule>();

			var main = new StringBuilder();
			modules.Add(new CModule("main", null, main));
			BuildDocumentationHeader(main);
			// Each task header is included in main before main can call that task.
			tasks.ToList().ForEach(x => main.AppendLine($"#include \"{x.Name}.h\""));
			main.AppendLine(CustomIncludeSection);
			main.AppendLine();
			main.AppendLine("int main()");
			main.AppendLine("{");
			main.AppendLine($"\tint32_t error_code = 0;{ Environment.NewLine}");

			HashSet<Type> interfaces = new HashSet<Type>();
			// This set is overwritten per task in the loop, so this first filling is not used
			// later.
			tasks.ToList().ForEach(x => x.Procedure.ToList().ForEach(y => interfaces.Add(y.ExecutionContext.GetType())));
			var namedDevices = GetNamedDevices(AllParentContextObjectsInMultipleLogs(tasks));
			BuildDeviceContexts(main, namedDevices);

			foreach (var task in tasks)
			{
				// Clear the context object store for each header so that the same object isn't declared multiple times.
				this.objectStore = new Dictionary<object, string>();

				var header = new StringBuilder();
				BuildDocumentationHeader(header);
				// Include guard built from the upper-cased task name; two tasks whose names differ
				// only by case would share a guard.
				header.AppendLine($"#ifndef _{task.Name.ToUpperInvariant()}_H_");
				header.AppendLine($"#define _{task.Name.ToUpperInvariant()}_H_");
				header.AppendLine();
				header.AppendLine("#ifdef __cplusplus");
				header.AppendLine("extern \"C\" {");
				header.AppendLine("#endif");

				// Interfaces and device names are taken again per task, so each header includes
				// only what that task uses.
				interfaces = Interfaces(task);
				namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));

				// The call arguments and parameter list both follow the dictionary order, so
				// values line up with the parameters declared in argsWithTypes.
				var inputList = string.Join(", ", namedDevices.Values);
				var argsWithTypes = string.Join(", ", namedDevices.ToList().Select(x => x.Key.ContextVariableType + " * " + x.Value));

				// Call the sub-procedures passing in the device contexts
				main.AppendFormat("\terror_code = {0}({1});{2}", task.Name, inputList, Environment.NewLine + Environment.NewLine);
				// The error handler runs after each task, so a failing task is handled before the
				// next one runs.
				main.AppendLine("\tAUTOGENERATOR_ERROR_HANDLER(error_code);" + Environment.NewLine);

				BuildIncludes(header, interfaces);

				BuildStandAlones(header, task, namedDevices);
				BuildHelperFunctions(header);
				header.AppendLine();

				//! Create individual headers for each context, taking in that device's context object type as an argument
				header.AppendFormat("int {0}({1});{2}", task.Name, argsWithTypes, Environment.NewLine + Environment.NewLine);

				header.AppendLine("#ifdef __cplusplus");
				header.AppendLine("}");
				header.AppendLine("#endif");
				header.AppendLine();
				header.AppendLine("#endif");

				var body = new StringBuilder();

				BuildDocumentationHeader(body);
				body.AppendLine($"#include \"{task.Name}.h\"");
				body.AppendLine();
				body.AppendFormat("int {0}({1}){2}", task.Name, argsWithTypes, Environment.NewLine);
				body.AppendLine("{");
				body.AppendLine($"\tint32_t error_code = 0;{Environment.NewLine}");

				BuildProcedureCalls(body, task, namedDevices);
				body.Append(CloseoutContext(task));

				modules.Add(new CModule(task.Name, header, body));
			}

			// main is only closed after the loop because every task call has to be written into it
			// first.
			main.AppendLine(CustomCloseoutSection);

			main.AppendLine("\treturn error_code;");
			main.AppendLine("}");

			return new CodeModuleCollection<CModule>(modules);
		}
	}
}
