/*
 * Turns a macro into a complete C# console program that replays its commands through a request
 * client. Generate takes the commands left after the base filter drops comments and skipped ones,
 * and ParseCommands walks them. ParseCommands calls back FormatContext whenever the context path
 * changes, and FormatCommand or FormatUnknown for each command. CreateScriptBody then wraps the
 * lines in a class whose Main connects to the configured Port and calls ExecuteMacro.
 * GenerateNewScript uses the same wrapper with a placeholder comment as its body.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a code generator that can create C# code from helper methods.
    /// </summary>
    public class CSharpGenerator : RemotingGenerator, ICodeGenerator, INewScriptGenerator
    {
        /// <inheritdoc />
        public CSharpGenerator(IRemotingServerConfiguration config)
            : base(config)
        {
        }

        /// <inheritdoc />
        public string OutputDescription => "C# Solution";

        /// <inheritdoc />
        public string DisplayName => "C# Solution";

        /// <inheritdoc />
        public string Generate(IMacro macro)
        {
            var writer = new StringWriter();
            // A command that Parse cannot split into a method name comes back with an empty
            // Command and is written as a // comment instead of being dropped.
            ParseCommands(writer, GetCompatibleCommands(macro));
            return CreateScriptBody(writer.ToString());
        }

        /// <inheritdoc />
        public string GenerateNewScript() => CreateScriptBody("            //\n            // Add commands here....\n            //\n");

        /// <inheritdoc />
        protected override string FormatCommand(ParsedCommand command)
        {
            // Parameters are ordered by Position and each becomes a double-quoted string, so
            // values A and B give client.X("A", "B"); with none the call has empty parentheses.
            var param = command.Parameters.Any() ? "\"" + string.Join("\", \"", FormatParameters(command.Parameters)) + "\"" : string.Empty;
            return $"           client.{command.Command}({param});";
        }

        /// <inheritdoc />
        protected override string FormatParameter(IMacroParameter parameter)
        {
            // A C# string reads backslash escapes, so an array value gets its backslashes doubled
            // as a scalar's are.
            var value = base.FormatParameter(parameter);
            // The base formatter doubles backslashes only for scalar values, so an array holding
            // C:\dev becomes C:\\dev here, while a scalar, already doubled, is left alone.
            return parameter.Type.IsArray ? value.Replace("\\", "\\\\") : value;
        }

        /// <inheritdoc />
        protected override string FormatContext(ParsedCommand command) => $"           client.ContextPath = @\"{command.Context}\";";

        /// <inheritdoc />
        protected override string FormatUnknown(ParsedCommand command) => $"           // {command.Raw}";

        /// <summary>
        /// The content goes in verbatim as the body of ExecuteMacro, and each line already carries
        /// its own indentation; braces meant for the output are doubled because this is an
        /// interpolated verbatim string.
        /// </summary>
        private string CreateScriptBody(string content)
        {
            // Port is the first configured server port, or 0 when none is configured, and is
            // written into the host string as localhost:Port.
            return $@"// Generated code compatible with C# 6.0+

// Copyright © {DateTime.Now.Year} by DortaTor, Inc.  All rights reserved.  This software is proprietary to DortaTor, Inc. and its licensors.
// This software is provided on an “as is” basis without any representations, warranties, guarantees or liability of any kind.
// Use of the software is subject to the terms and conditions of the Clear BSD License ( https://spdx.org/licenses/BSD-3-Clause-Clear.html ).

using DortaTor.Csa.Remoting.Clients;
using DortaTor.Csa.Remoting.Contracts;
using System;

namespace CSharpGeneratorTest
{{
    class CSharpGeneratedMacro
    {{
        public static void Main(String[] args)
        {{
            var manager = ClientManager.Create();
            RequestClient client = manager.CreateRequestClient(""localhost:{Port}"");
            ExecuteMacro(client);
        }}

        public static void ExecuteMacro(RequestClient client)
        {{
{content}         }}
    }}
}}";
        }
    }
}
