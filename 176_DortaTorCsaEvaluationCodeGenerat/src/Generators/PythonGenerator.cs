/*
 * Turns a macro into a Python script that loads the client library through pythonnet and replays
 * the macro's commands through a request client. Generate drops comments and skipped commands,
 * then ParseCommands writes a ContextPath assignment whenever the context changes, followed by one
 * client call for each command. CreateScriptBody wraps these lines in an execute_macro function
 * that main calls with a client connected to Port. Backslashes are doubled in context paths and
 * parameter values so that Python string literals keep them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a code generator that can create Platform client code in Python.
    /// </summary>
    public class PythonGenerator : RemotingGenerator, ICodeGenerator, INewScriptGenerator
    {
        /// <inheritdoc />
        public PythonGenerator(IRemotingServerConfiguration config)
            : base(config)
        {
        }

        /// <inheritdoc />
        public string OutputDescription => "Python 2.7+";

        /// <inheritdoc />
        public string DisplayName => "Python";

        /// <inheritdoc />
        public string Generate(IMacro macro)
        {
            var writer = new StringWriter();
            // Every emitted line is indented four spaces so that it sits inside execute_macro. A
            // command that cannot be parsed becomes a # comment, which counts toward the
            // comments-only check in CreateScriptBody.
            ParseCommands(writer, GetCompatibleCommands(macro));
            return CreateScriptBody(writer.ToString());
        }

        /// <inheritdoc />
        public string GenerateNewScript() => CreateScriptBody("#\n# Add commands here....\n#\n");

        /// <inheritdoc />
        protected override string FormatCommand(ParsedCommand command)
        {
            // Each parameter, ordered by Position, becomes a double-quoted string, so A and B give
            // client.X("A", "B"); the base formatter has already removed any double quotes inside
            // values.
            var param = command.Parameters.Any() ? "\"" + string.Join("\", \"", FormatParameters(command.Parameters)) + "\"" : string.Empty;
            return $"    client.{command.Command}({param})";
        }

        /// <inheritdoc />
        protected override string FormatParameter(IMacroParameter parameter)
        {
            // A Python string reads backslash escapes, so an array value gets its backslashes
            // doubled as a scalar's are.
            var value = base.FormatParameter(parameter);
            // The base formatter doubles backslashes only for scalars, so an array holding C:\dev
            // becomes C:\\dev here, while doubling a scalar again would turn one backslash into
            // four.
            return parameter.Type.IsArray ? value.Replace("\\", "\\\\") : value;
        }

        /// <inheritdoc />
        protected override string FormatContext(ParsedCommand command) => $"    client.ContextPath = \"{command.Context.Replace("\\", "\\\\")}\"";

        /// <inheritdoc />
        protected override string FormatUnknown(ParsedCommand command) => $"    # {command.Raw}";

        private string CreateScriptBody(string content)
        {
            // Comments alone are no body for execute_macro, so it then gets a pass statement.
            if (content.Split('\n').All(l => string.IsNullOrWhiteSpace(l) || l.TrimStart().StartsWithOrdinal("#")))
            {
                // Python needs at least one statement in a function body, so content made only of
                // blank and # lines gets a pass statement; the placeholder "#\n# Add commands
                // here....\n#\n" from GenerateNewScript is one such case.
                content += "    pass" + Environment.NewLine;
            }

            // Doubled quotes in this verbatim string produce single quotes in the output. The r''
            // literal keeps the directory's backslashes, and content follows the def line
            // directly, so its indentation decides the function body.
            return $@"# Generated code compatible with Python 2.7+

## Copyright (c) {DateTime.Now.Year} by DortaTor, Inc.  All rights reserved.  This software is proprietary to DortaTor, Inc. and its licensors.
## This software is provided on an 'as is' basis without any representations, warranties, guarantees or liability of any kind.
## Use of the software is subject to the terms and conditions of the Clear BSD License ( https://spdx.org/licenses/BSD-3-Clause-Clear.html ).

# Requirements:
#  - pythonnet


import sys
sys.path.append(r'{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}')

# noinspection SpellCheckingInspection
import clr  # noqa
# noinspection SpellCheckingInspection
clr.AddReference('DortaTor.Csa')

# noinspection PyUnresolvedReferences,SpellCheckingInspection
from DortaTor.Csa.Remoting.Clients import ClientManager  #noqa


def main():
    manager = ClientManager.Create()
    client = manager.CreateRequestClient(""localhost:{Port}"")
    execute_macro(client)
    # client.CloseSession()


# noinspection SpellCheckingInspection
def execute_macro(client):
{content}

if __name__ == ""__main__"":
    main()
";
        }
    }
}
