using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// A macro: an ordered list of <see cref="MacroCommand"/>s, shown under the "Macros" node of the
    /// <see cref="MacroManager"/>. Nested commands (Level &gt; 0) follow the top-level command that ran them.
    /// </summary>
    public class Macro : ObjectNode<IObjectNode, IObjectNode>, IMacro
    {
        private bool isModified;

        public Macro()
        {
            AllowsRename = true;
            MacroCommands = new ObservableCollection<MacroCommand>();
            MacroCommands.CollectionChanged += OnMacroCommandsChanged;
        }

        public Macro(string name, string path, params MacroCommand[] commands)
            : this()
        {
            SetName(name ?? string.Empty);
            Path = path;
            foreach (var command in commands ?? new MacroCommand[0])
            {
                MacroCommands.Add(command);
            }

            isModified = false;
        }

        /// <summary>
        /// Makes a macro of the lines of a recorded macro script, e.g. to generate code from it.
        /// </summary>
        public Macro(IScriptNode scriptNode)
            : this(scriptNode.Name, scriptNode.FilePath?.LocalPath, MacroManager.ParseLines(scriptNode.ReadScriptLines(), string.Empty, null).ToArray())
        {
        }

        /// <summary>
        /// Gets the commands of the macro.
        /// </summary>
        public ObservableCollection<MacroCommand> MacroCommands { get; }

        /// <summary>
        /// Gets the commands for the code generators.
        /// </summary>
        public IReadOnlyCollection<IMacroCommand> ReadOnlyIMacros => MacroCommands.Cast<IMacroCommand>().ToList().AsReadOnly();

        /// <summary>
        /// Gets or sets the file the macro was opened from or saved to (null for a new macro).
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets whether the commands changed since the macro was opened or saved.
        /// </summary>
        public bool IsModified
        {
            get => isModified;
            set => isModified = value;
        }

        /// <summary>
        /// Gets or sets whether the nested commands are hidden while the macro plays.
        /// </summary>
        public bool AreSubcommandsHidden { get; set; }

        /// <summary>
        /// Gets the nested commands that follow <paramref name="command"/>.
        /// </summary>
        public IEnumerable<MacroCommand> GetSubCommands(MacroCommand command)
        {
            var index = MacroCommands.IndexOf(command);
            if (index < 0)
            {
                return Enumerable.Empty<MacroCommand>();
            }

            return MacroCommands.Skip(index + 1).TakeWhile(c => c.Level > command.Level).ToList();
        }

        /// <summary>
        /// Removes a command together with its nested commands.
        /// </summary>
        public void ClearCommand(MacroCommand command)
        {
            foreach (var subCommand in GetSubCommands(command))
            {
                MacroCommands.Remove(subCommand);
            }

            MacroCommands.Remove(command);
        }

        /// <summary>
        /// Moves commands (each with its nested commands) to the place of <paramref name="target"/>:
        /// before it when moving up, after it and its nested commands when moving down.
        /// </summary>
        public void MoveCommands(IEnumerable<MacroCommand> commands, MacroCommand target)
        {
            var moving = commands.Where(c => c.IsTopLevel && !ReferenceEquals(c, target)).ToList();
            if (moving.Count == 0 || target == null || !MacroCommands.Contains(target))
            {
                return;
            }

            var movingDown = MacroCommands.IndexOf(moving[0]) < MacroCommands.IndexOf(target);
            var block = moving.SelectMany(c => new[] { c }.Concat(GetSubCommands(c))).ToList();
            block.ForEach(c => MacroCommands.Remove(c));

            var insertAt = MacroCommands.IndexOf(target);
            if (movingDown)
            {
                insertAt += 1 + GetSubCommands(target).Count();
            }

            foreach (var command in block)
            {
                MacroCommands.Insert(insertAt++, command);
            }
        }

        /// <summary>
        /// Replaces a command by the one parsed from <paramref name="commandText"/>; its nested commands go.
        /// </summary>
        public MacroCommand EditMacroCommand(MacroCommand command, string commandText)
        {
            var index = MacroCommands.IndexOf(command);
            if (index < 0)
            {
                return null;
            }

            var edited = new MacroCommand(commandText)
            {
                Skip = command.Skip && command.IsTopLevel,
                Breakpoint = command.Breakpoint
            };

            ClearCommand(command);
            MacroCommands.Insert(index, edited);
            return edited;
        }

        private void OnMacroCommandsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            isModified = true;
        }
    }
}
