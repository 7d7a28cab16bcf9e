using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a code generator that can create a macro from an evaluation script.
    /// </summary>
    public class MacroGenerator : ICodeGenerator
    {
        /// <summary>
        /// This header text is written as the first line; a comment command whose text equals it
        /// is left out, so the header is not written twice.
        /// </summary>
        private const string MacroHeader = "DortaTor, Inc. evaluation macro file";

        /// <inheritdoc />
        public string OutputDescription => "Macro for use in the ACE Evaluation Platform";

        /// <inheritdoc />
        public string DisplayName => "ACE Macro";

        /// <inheritdoc />
        public string Generate(IMacro macro)
        {
            macro.AssertNotNull(nameof(macro));
            var writer = new StringWriter();
            writer.WriteLine($"-- {MacroHeader}");
            writer.WriteLine($"## Copyright © {DateTime.Now.Year} by DortaTor, Inc.  All rights reserved.  This software is proprietary to DortaTor, Inc. and its licensors.");
            writer.WriteLine("## This software is provided on an “as is” basis without any representations, warranties, guarantees or liability of any kind.");
            writer.WriteLine("## Use of the software is subject to the terms and conditions of the Clear BSD License ( https://spdx.org/licenses/BSD-3-Clause-Clear.html ).");
            // Other comment lines in the macro are kept in the output.
            var commands = macro.ReadOnlyIMacros.Where(c => !c.IsComment || c.Comment != MacroHeader);
            foreach (IMacroCommand cmd in commands)
            {
                if (cmd.IsComment)
                {
                    writer.WriteLine(cmd.CommentIndicator + " " + cmd.Comment);
                }
                else
                {
                    // Skip and break flags are written as trailing markers, e.g. "Foo(); [skip]
                    // [break]".
                    writer.WriteLine(cmd.Command + (cmd.Skip ? " [skip]" : string.Empty) + (cmd.Breakpoint ? " [break]" : string.Empty));
                }
            }

            return writer.ToString();
        }
    }
}
