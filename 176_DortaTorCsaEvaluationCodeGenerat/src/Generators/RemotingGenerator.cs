using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <summary>
    /// Represents a code generator that can create a client in a language that supports tcp remoting.
    /// </summary>
    public abstract class RemotingGenerator : ParsingGenerator
    {
        private IRemotingServerConfiguration config;

        /// <summary>
        /// Initializes a new instance of <see cref="RemotingGenerator" />
        /// </summary>
        /// <param name="config"></param>
        protected RemotingGenerator(IRemotingServerConfiguration config)
        {
            this.config = config;
            // With no configured ports the port is 0, which then appears in every generated
            // script.
            Port = this.config.Ports.FirstOrDefault()?.Number ?? 0;
        }

        /// <summary>
        /// Gets the tcp port the platform server is listeting on.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Provides a mechanism for formatting a parsed command based on context.
        /// </summary>
        protected abstract string FormatContext(ParsedCommand command);

        /// <summary>
        /// Provides a mechanism for formatting a parsed command.
        /// </summary>
        protected abstract string FormatCommand(ParsedCommand command);

        /// <summary>
        /// Parses a list of commands into formatted strings and writes them to the provided writer.
        /// </summary>
        /// <param name="writer">The writer used to write the commands to.</param>
        /// <param name="commands">Generator compatible commands.</param>
        protected void ParseCommands(StringWriter writer, IEnumerable<IMacroCommand> commands)
        {
            // The context starts empty, so the first command with a context always emits a context
            // line.
            var prevContext = string.Empty;
            foreach (var cmd in commands)
            {
                var command = Parse(cmd);
                // A context line is written only when the context changes; an empty context never
                // resets it.
                if (command.Context != prevContext && !string.IsNullOrEmpty(command.Context))
                {
                    prevContext = command.Context;
                    writer.WriteLine(FormatContext(command));
                }
                var output = string.IsNullOrEmpty(command.Command)
                    ? FormatUnknown(command)
                    : FormatCommand(command);

                // An empty result, the default for unknown commands, writes nothing.
                if (!string.IsNullOrEmpty(output))
                {
                    writer.WriteLine(output);
                }
            }
        }

        /// <summary>
        /// Parses a macro command's parameters into easily manipulatable strings sorted by parameter position.
        /// </summary>
        /// <param name="parameters">The parameters to parse.</param>
        /// <returns>A collection of parameter values as strings.</returns>
        protected IEnumerable<string> FormatParameters(IEnumerable<IMacroParameter> parameters)
        {
            // The output is ordered by position whatever the order of the input.
            return parameters.OrderBy(p => p.Position).Select(p => FormatParameter(p));
        }

        /// <summary>
        /// Provides a mechanism for parsing a <see cref="IMacroParameter" /> into a string.
        /// </summary>
        /// <param name="parameter">The macro command parameter.</param>
        /// <returns>The parameter value as a string.</returns>
        protected virtual string FormatParameter(IMacroParameter parameter)
        {
            if (parameter.Type.IsArray)
            {
                // Array parameters must hold at least one element; an empty array fails when
                // indexing.
                var values = (System.Collections.IList)parameter.Value;
                if (values.Count > 1)
                {
                    throw new System.NotSupportedException("Multi-value parameters are currently not supported.");
                }
                // Unlike scalars, array values do not get backslashes doubled; quotes are removed
                // in both cases.
                return values[0]?.ToString().Replace("\"", string.Empty) ?? string.Empty;
            }
            else
            {
                // Backslashes are doubled and double quotes removed so the value fits in a quoted
                // string, e.g. a\b becomes a\\b.
                return parameter.Value?.ToString().Replace("\\", "\\\\").Replace("\"", string.Empty) ?? string.Empty;
            }
        }

        /// <summary>
        /// Provides a mechanism for parsing commands that are not compatible.
        ///
        /// Default behavior is to return an empty string.
        /// </summary>
        /// <param name="command">Parsed commands</param>
        /// <returns>A string formatted for the target generator.</returns>
        protected virtual string FormatUnknown(ParsedCommand command) => string.Empty;

        /// <summary>
        /// Filters a macro's commands stripping comments and skipped commands.
        /// </summary>
        /// <param name="macro">The macro to filter.</param>
        /// <returns>Generator compatible commands.</returns>
        protected virtual IEnumerable<IMacroCommand> GetCompatibleCommands(IMacro macro) =>
            macro.ReadOnlyIMacros.Where(c => !c.IsComment && !c.Skip);
    }
}
