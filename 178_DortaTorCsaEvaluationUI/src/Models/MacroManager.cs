using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Keeps the macros of the session under the "Macros" node, reads and writes macro files (one command a
    /// line, "[skip]" and "[break]" marking skipped lines and breakpoints) and plays macro commands.
    /// </summary>
    public class MacroManager : ObjectNode<IObjectNode, Macro>
    {
        private const string SkipMarker = "[skip]";
        private const string BreakMarker = "[break]";

        /// <summary>
        /// The store of the last manager created: commands resolve their target paths in it.
        /// </summary>
        private static ObjectStore store;

        private readonly List<Macro> backgroundMacros = new List<Macro>();

        public MacroManager(ObjectStore objectStore)
        {
            objectStore.AssertNotNull(nameof(objectStore));
            store = objectStore;
            SetName("Macros");
            Macros = new ObservableCollection<Macro>();
        }

        /// <summary>
        /// Gets the macros of the session.
        /// </summary>
        public ObservableCollection<Macro> Macros { get; }

        /// <summary>
        /// Gets or sets whether a session is open (the manager is in the object store).
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Looks up the node that the command's target path names, under System or else under the root
        /// (Macros, Scripts...), and sets it as the command's context.
        /// </summary>
        public static void UpdateTargetContext(MacroCommand command)
        {
            if (store == null || string.IsNullOrEmpty(command.TargetPath))
            {
                return;
            }

            if (store.TryGetObject(NodePath.SystemPrefix + command.TargetPath, out var node)
                || store.TryGetObject(NodePath.RootPrefix + command.TargetPath, out node))
            {
                command.TargetContext = node;
            }
            else
            {
                command.TargetContext = null;
            }
        }

        public void AddMacro(Macro macro)
        {
            macro.AssertNotNull(nameof(macro));
            if (string.IsNullOrEmpty(macro.Name) || TryGetChild(macro.Name, out _))
            {
                macro.Name = macro.GenerateUniqueName(this, string.IsNullOrEmpty(macro.Name) ? "Untitled Macro" : macro.Name);
            }

            AddChild(macro);
            Macros.Add(macro);
        }

        public void RemoveMacro(Macro macro)
        {
            if (macro == null)
            {
                return;
            }

            lock (backgroundMacros)
            {
                backgroundMacros.Remove(macro);
            }

            if (Macros.Remove(macro))
            {
                RemoveChild(macro);
            }
        }

        /// <summary>
        /// Writes the macro to a file, one command a line.
        /// </summary>
        /// <returns>false when the file cannot be written.</returns>
        public bool SaveMacro(Macro macro, string path)
        {
            macro.AssertNotNull(nameof(macro));
            path.AssertNotNullOrEmpty(nameof(path));
            var lines = macro.MacroCommands.Select(FormatLine).ToList();
            try
            {
                File.WriteAllLines(path, lines, Encoding.UTF8);
            }
            catch (IOException ex)
            {
                TraceLogger.WriteLine($"Could not save macro {macro.Name} to {path}: {ex.Message}");
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                TraceLogger.WriteLine($"Could not save macro {macro.Name} to {path}: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a macro file; it is named after the file and not yet added to the manager.
        /// </summary>
        public Macro OpenMacro(string path)
        {
            return ReadMacro(path, string.Empty);
        }

        /// <summary>
        /// Reads a macro file to run on <paramref name="context"/> (a sequence's device): its command
        /// paths are redirected to the context, and a relative file path is taken from the context's plug-in folder.
        /// </summary>
        public Macro OpenBackgroundMacro(string path, IObjectNode context)
        {
            path.AssertNotNullOrEmpty(nameof(path));
            if (!System.IO.Path.IsPathRooted(path) && context != null)
            {
                var pluginDir = context.GetPluginDir();
                if (!string.IsNullOrEmpty(pluginDir))
                {
                    path = System.IO.Path.Combine(pluginDir, path);
                }
            }

            var macro = ReadMacro(path, context?.GetPath() ?? string.Empty);
            lock (backgroundMacros)
            {
                backgroundMacros.Add(macro);
            }

            return macro;
        }

        /// <summary>
        /// Plays every command of a background macro on this thread; the first failure is thrown.
        /// </summary>
        public void PlayMacroBackground(IObjectNode context, Macro macro, bool isSilent)
        {
            macro.AssertNotNull(nameof(macro));
            MacroCommand last = null;
            foreach (var command in macro.MacroCommands.ToList())
            {
                PlayMacroCommand(macro, command, last, isSilent);
                last = command;
            }
        }

        /// <summary>
        /// Plays the given commands of a macro in order and stops at the first failure.
        /// </summary>
        /// <returns>true when every command ran.</returns>
        public bool PlayMacro(Macro macro, IEnumerable<MacroCommand> commands)
        {
            MacroCommand last = null;
            foreach (var command in commands.ToList())
            {
                try
                {
                    PlayMacroCommand(macro, command, last, false);
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine($"Macro {macro?.Name} stopped at \"{command.Command}\": {ex.RootExceptionMessage()}");
                    return false;
                }

                last = command;
            }

            return true;
        }

        /// <summary>
        /// Runs one command: a skipped or comment line does nothing; a command without a context of its own
        /// runs on the context of the command before it. The state and error of the command are updated and
        /// a failure is thrown.
        /// </summary>
        public void PlayMacroCommand(Macro macro, MacroCommand command, MacroCommand previousCommand, bool isSilent)
        {
            command.AssertNotNull(nameof(command));
            if (command.Skip)
            {
                command.State = MacroCommandState.Idle;
                return;
            }

            command.State = MacroCommandState.Running;
            try
            {
                if (command.IsContextAware && command.TargetContext == null)
                {
                    UpdateTargetContext(command);
                    if (command.TargetContext == null)
                    {
                        throw new InvalidOperationException($"Could not resolve context \"{command.TargetPath}\"");
                    }
                }

                var transaction = command.Transaction;
                if (transaction == null)
                {
                    throw new InvalidOperationException($"Could not resolve command \"{command.Command}\"");
                }

                if (!command.IsContextAware && transaction is IContextAware contextAware && contextAware.Context == null
                    && previousCommand?.TargetContext != null)
                {
                    contextAware.Context = previousCommand.TargetContext;
                }

                transaction.IsSilent = isSilent;
                TransactionManager.ExecuteTransaction(transaction);
                transaction.TryThrow();
                command.State = MacroCommandState.RanWithSuccess;
            }
            catch (Exception ex)
            {
                command.ErrorMessage = ex.RootExceptionMessage();
                command.State = MacroCommandState.RanWithError;
                throw;
            }
        }

        private static string FormatLine(MacroCommand command)
        {
            var line = new StringBuilder();
            if (command.IsTopLevel && command.Skip && !command.IsComment)
            {
                line.Append(SkipMarker);
            }

            if (command.Breakpoint)
            {
                line.Append(BreakMarker);
            }

            line.Append(command.IsComment ? string.Empty : command.Command);
            if (!string.IsNullOrEmpty(command.Comment))
            {
                line.Append(line.Length > 0 ? " " : string.Empty).Append(command.CommentIndicator).Append(' ').Append(command.Comment);
            }

            return line.ToString();
        }

        /// <summary>
        /// Makes the commands of macro lines; blank lines are dropped.
        /// </summary>
        internal static List<MacroCommand> ParseLines(IEnumerable<string> lines, string redirectedContext, TransactionPropertyParserBase parser)
        {
            var commands = new List<MacroCommand>();
            foreach (var line in lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                var skip = line.IndexOf(SkipMarker, StringComparison.OrdinalIgnoreCase) >= 0;
                var breakpoint = line.IndexOf(BreakMarker, StringComparison.OrdinalIgnoreCase) >= 0;
                var text = Regex.Replace(line, Regex.Escape(SkipMarker) + "|" + Regex.Escape(BreakMarker), string.Empty, RegexOptions.IgnoreCase).Trim();
                commands.Add(new MacroCommand(text, redirectedContext, parser) { Skip = skip, Breakpoint = breakpoint });
            }

            return commands;
        }

        private static Macro ReadMacro(string path, string redirectedContext)
        {
            path.AssertNotNullOrEmpty(nameof(path));
            var extension = System.IO.Path.GetExtension(path);
            TransactionPropertyParserBase parser = extension.EqualsOrdinal(".adimacro", true) ? new TransactionPropertyParserV1() : null;

            var commands = ParseLines(File.ReadAllLines(path), redirectedContext, parser);
            return new Macro(System.IO.Path.GetFileNameWithoutExtension(path), path, commands.ToArray());
        }
    }
}
