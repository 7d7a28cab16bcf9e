using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <summary>
    /// Represents base behavior for a <see cref="ICodeGenerator"/> that parses a macro's commands.
    /// </summary>
    public abstract class ParsingGenerator
    {
        /// <summary>
        /// Parses the macro command body into a structure that is easier to format code with.
        /// </summary>
        /// <param name="command">The macro command object to parse.</param>
        /// <returns>A parsed command object.</returns>
        protected ParsedCommand Parse(IMacroCommand command)
        {
            var classId = string.Empty;
            var parameters = new List<IMacroParameter>();
            // Group 2 is an optional "@name: " prefix, group 3 the method name and group 4 the raw
            // argument text; the line must end in ");".
            Match matchWithParams = Regex.Match(command.Command, @"^(@(.+): )?([^\(]+)\((.*)\);$");
            if (matchWithParams.Success)
            {
                var commandName = matchWithParams.Groups[3].Value;

                // Check for commands that start with "@" or name a support transaction
                if (commandName[0] == '@' || commandName.StartsWithOrdinal("Support.Transactions.", true))
                {
                    if (commandName.StartsWithOrdinal("Support.Transactions.", true))
                    {
                        // Only the last dotted segment is kept, e.g. "Support.Transactions.Foo"
                        // becomes "Foo".
                        commandName = commandName.Split('.').Last();
                    }
                    var fullCommand = !string.IsNullOrEmpty(matchWithParams.Groups[4].Value)
                        ? commandName + "(" + matchWithParams.Groups[4].Value + ")"
                        : commandName;
                    parameters = new List<IMacroParameter> { new CustomParameter(fullCommand) };
                    classId = "Run";
                }
                else
                {
                    // Here the macro's own parameters are used, not the text matched by the
                    // pattern.
                    parameters = command.Parameters.ToList();
                    if (commandName.Contains("AddAttachedHardware"))
                    {
                        classId = "AddByComponentId";
                    }
                    else
                    {
                        classId = command.TransactionName;
                    }
                }
            }
            // When the pattern fails, the class id stays empty, so the caller falls back to its
            // unknown-command form.
            return new ParsedCommand(classId, command.Command, command.Context, parameters.AsReadOnly());
        }

        /// <summary>
        /// Represents a parsed macro command with separated properties for manipulation.
        /// </summary>
        protected class ParsedCommand
        {
            /// <summary>
            /// Initializes a new instance of <see cref="ParsedCommand"/>.
            /// </summary>
            /// <param name="command">The command method name.</param>
            /// <param name="raw">The original command string.</param>
            /// <param name="context">The command's context.</param>
            /// <param name="parameters">The parsed parameters of the command.</param>
            public ParsedCommand(string command, string raw, string context, IReadOnlyCollection<IMacroParameter> parameters)
            {
                Command = command;
                Raw = raw;
                Context = context;
                Parameters = parameters;
            }

            /// <summary>
            /// Gets the command portion of the original string.
            /// </summary>
            public string Command { get; }

            /// <summary>
            /// Gets the original command string.
            /// </summary>
            public string Raw { get; }

            /// <summary>
            /// Gets the parsed command context.
            /// </summary>
            public string Context { get; }

            /// <summary>
            /// Gets the parsed command's parameters.
            /// </summary>
            public IReadOnlyCollection<IMacroParameter> Parameters { get; }
        }

        /// <summary>
        /// Carries a whole command string as a single parameter at position 0.
        /// </summary>
        private class CustomParameter : IMacroParameter
        {
            public CustomParameter(string value)
            {
                Value = value;
            }

            public object Value { get; }

            public int Position => 0;

            public string Name => "Custom";

            public Type Type => typeof(string);
        }
    }
}
