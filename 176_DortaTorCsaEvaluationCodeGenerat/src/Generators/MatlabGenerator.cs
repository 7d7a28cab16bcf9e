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
    /// Represents a code generator that can create MATLAB script from helper methods.
    /// </summary>
    public class MatlabGenerator : RemotingGenerator, ICodeGenerator, INewScriptGenerator
    {
        /// <inheritdoc />
        public MatlabGenerator(IRemotingServerConfiguration config)
            : base(config)
        {
        }

        /// <inheritdoc />
        public string OutputDescription => "MATLAB";

        /// <inheritdoc />
        public string DisplayName => "MATLAB";

        /// <inheritdoc />
        public string Generate(IMacro macro)
        {
            var writer = new StringWriter();
            ParseCommands(writer, GetCompatibleCommands(macro));
            return CreateScriptBody(writer.ToString());
        }

        /// <inheritdoc />
        public string GenerateNewScript() => CreateScriptBody("%\n% Add commands here....\n%\n");

        /// <inheritdoc />
        protected override string FormatCommand(ParsedCommand command)
        {
            // Parameters are quoted with single quotes, MATLAB's character array form.
            var param = command.Parameters.Any() ? "'" + string.Join("', '", FormatParameters(command.Parameters)) + "'" : string.Empty;
            return $"    client.{command.Command}({param});";
        }

        /// <inheritdoc />
        protected override string FormatContext(ParsedCommand command) => $"    client.ContextPath = '{command.Context}';";

        /// <inheritdoc />
        protected override string FormatUnknown(ParsedCommand command) => $"    % {command.Raw}";

        private string CreateScriptBody(string body)
        {
            // The client library path (DortaTor.Csa.dll, which holds the clients and their
            // contract) comes from where this assembly is installed, so the script only runs on a
            // machine with the same layout.
            return $@"NET.addAssembly('{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}\DortaTor.Csa.dll');

% Copyright © {DateTime.Now.Year} by DortaTor, Inc.  All rights reserved.  This software is proprietary to DortaTor, Inc. and its licensors.
% This software is provided on an “as is” basis without any representations, warranties, guarantees or liability of any kind.
% Use of the software is subject to the terms and conditions of the Clear BSD License ( https://spdx.org/licenses/BSD-3-Clause-Clear.html ).

import DortaTor.Csa.Remoting.Clients.*;
import DortaTor.Csa.Remoting.Contracts.*;

manager = ClientManager.Create();
client = manager.CreateRequestClient({Port});
execute_macro(client);
% client.CloseSession();

function execute_macro(client)
{body}end
";
        }
    }
}
