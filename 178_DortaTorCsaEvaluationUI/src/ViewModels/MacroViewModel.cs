/*
 * Records the transactions the user runs into the current macro and plays macros back, with pauses
 * at breakpoints. While IsRecording is on, RecordTransaction listens to the transaction manager's
 * TransactionStarting event and appends each transaction to CurrentMacro. It adds on the
 * synchronization context captured when recording began. Play resets the command states and hands
 * them to PlayFrom, which runs each command through MacroManager.PlayMacroCommand. When PlayFrom
 * meets a breakpoint it parks the rest in pausedMacro and pausedCommands; ContinuePlay resumes
 * from there and StopPlay drops them. The IsPlaying, IsPlayingExternal and IsRecording flags drive
 * IsBusy and the Can* properties through OnBusyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.ViewModels;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the macro tool and macro editor: records the transactions the user runs into the
    /// current macro, plays macros (stopping at breakpoints until continued), saves and removes them.
    /// </summary>
    public class MacroViewModel : ViewModelBase, IScriptRunnerViewModel
    {
        private readonly MacroManager macroManager;
        private readonly ObjectStore objectStore;
        private readonly TransactionManager transactionManager;
        private readonly IFileDialogService fileDialog;
        private readonly IMessageBoxService messageBox;

        /// <summary>
        /// The macro that recording appends to and that PlayCommand plays.
        /// </summary>
        private Macro currentMacro;
        private bool isRecording;
        private bool isPlaying;
        private bool isPlayingExternal;
        private bool isPlayPaused;
        private bool expandMacrosWhileRecording = true;
        /// <summary>
        /// Captured when recording turns on. Commands recorded on another thread are posted here,
        /// so the macro's collection changes on the capturing thread.
        /// </summary>
        private SynchronizationContext recordingContext;
        /// <summary>
        /// Set by PlayFrom at a breakpoint, used by ContinuePlay and cleared by StopPlay, together
        /// with pausedCommands.
        /// </summary>
        private Macro pausedMacro;
        /// <summary>
        /// The commands still to play after a pause, starting with the breakpoint command itself.
        /// </summary>
        private List<MacroCommand> pausedCommands = new List<MacroCommand>();

        public MacroViewModel(
            MacroManager macroManager,
            ObjectStore objectStore,
            TransactionManager transactionManager,
            IFileDialogService fileDialog,
            IMessageBoxService messageBox)
        {
            // The file dialog and message box services are not asserted; SaveMacro and RemoveMacro
            // check them for null instead.
            macroManager.AssertNotNull(nameof(macroManager));
            objectStore.AssertNotNull(nameof(objectStore));
            transactionManager.AssertNotNull(nameof(transactionManager));

            this.macroManager = macroManager;
            this.objectStore = objectStore;
            this.transactionManager = transactionManager;
            this.fileDialog = fileDialog;
            this.messageBox = messageBox;

            PlayCommand = new TransactionCommandViewModel(new Command(this, o => CanPlay, o => PlayCurrentMacro()));
            // Its execute action does nothing, and CanPlayExternal is always false.
            PlayExternalCommand = new TransactionCommandViewModel(new Command(this, o => CanPlayExternal, o => { }));
            StopPlayCommand = new Command(this, o => CanStop, o => StopPlay());
            ContinuePlayCommand = new Command(this, o => IsPlayPaused, o => ContinuePlay());
            // Clearing raises the collection's change event, which marks the macro as modified.
            ClearCommand = new Command(this, o => CurrentMacro != null && !IsBusy, o => CurrentMacro.MacroCommands.Clear());
            SaveCommand = new Command(this, o => CurrentMacro != null && !IsBusy, o => SaveMacro(CurrentMacro, false));
            SaveAsCommand = new Command(this, o => CurrentMacro != null && !IsBusy, o => SaveMacro(CurrentMacro, true));
            DeleteCommand = new Command(this, o => CurrentMacro != null && !IsBusy, o => RemoveMacro(CurrentMacro));
        }

        public TransactionCommandViewModel PlayCommand { get; }

        public TransactionCommandViewModel PlayExternalCommand { get; }

        public ICommand StopPlayCommand { get; }

        public ICommand ContinuePlayCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand SaveAsCommand { get; }

        public ICommand DeleteCommand { get; }

        /// <summary>
        /// Gets the macros of the session.
        /// </summary>
        public ObservableCollection<Macro> Macros => macroManager.Macros;

        public Macro CurrentMacro
        {
            get => currentMacro;
            set
            {
                if (SetPropertyValue(ref currentMacro, value))
                {
                    // CanPlay depends on CurrentMacro, so bound views must re-read it.
                    OnPropertyChanged(nameof(CanPlay));
                }
            }
        }

        /// <summary>
        /// Gets or sets the deepest level of nested transactions recorded (0: only what the user ran).
        /// </summary>
        public int RecordDepth { get; set; } = int.MaxValue;

        public bool ExpandMacrosWhileRecording
        {
            get => expandMacrosWhileRecording;
            set => SetPropertyValue(ref expandMacrosWhileRecording, value);
        }

        public bool IsEnabled => macroManager.IsEnabled;

        /// <summary>
        /// Gets or sets whether the transactions that start are recorded into <see cref="CurrentMacro"/>.
        /// </summary>
        public bool IsRecording
        {
            get => isRecording;
            set
            {
                // Without this guard a second true would subscribe RecordTransaction twice, and
                // every transaction would be recorded twice.
                if (isRecording == value)
                {
                    return;
                }

                isRecording = value;
                if (isRecording)
                {
                    // If no context is current here, recordingContext is null and
                    // RecordTransaction always adds directly.
                    recordingContext = SynchronizationContext.Current;
                    transactionManager.TransactionStarting += RecordTransaction;
                }
                else
                {
                    transactionManager.TransactionStarting -= RecordTransaction;
                }

                // Raised by hand because the field is set directly; IsBusy, CanPlay and CanStop
                // all depend on IsRecording.
                OnPropertyChanged(nameof(IsRecording));
                OnBusyChanged();
            }
        }

        public bool IsPlaying
        {
            get => isPlaying;
            set
            {
                if (SetPropertyValue(ref isPlaying, value))
                {
                    OnBusyChanged();
                }
            }
        }

        public bool IsPlayingExternal
        {
            get => isPlayingExternal;
            set
            {
                if (SetPropertyValue(ref isPlayingExternal, value))
                {
                    OnBusyChanged();
                }
            }
        }

        public bool IsPlayPaused
        {
            get => isPlayPaused;
            set
            {
                if (SetPropertyValue(ref isPlayPaused, value))
                {
                    // CanStop includes IsPlayPaused, so Stop stays enabled while a play waits at a
                    // breakpoint.
                    OnPropertyChanged(nameof(CanStop));
                }
            }
        }

        public bool IsBusy => IsPlaying || IsPlayingExternal || IsRecording;

        public bool IsIdle => !IsBusy;

        /// <summary>
        /// IsRecording is left out on purpose of the condition, so recording can still be switched
        /// off while it is on.
        /// </summary>
        public bool CanRecord => !IsPlaying && !IsPlayingExternal;

        /// <summary>
        /// For example, a selected macro with 3 commands is playable unless recording or an
        /// external play is on; an empty macro never is.
        /// </summary>
        public bool CanPlay => CurrentMacro != null && CurrentMacro.MacroCommands.Count > 0 && !IsRecording && !IsPlayingExternal;

        /// <summary>
        /// Macros run in the application only.
        /// </summary>
        public bool CanPlayExternal => false;

        /// <summary>
        /// Stop is enabled while playing or while paused at a breakpoint.
        /// </summary>
        public bool CanStop => IsPlaying || IsPlayPaused;

        public void AddMacro(Macro macro)
        {
            macroManager.AddMacro(macro);
        }

        /// <summary>
        /// Removes a macro from the session, first offering to save it when it changed.
        /// </summary>
        /// <returns>false when the user cancelled.</returns>
        public bool RemoveMacro(Macro macro)
        {
            if (macro == null)
            {
                // Nothing to remove counts as success.
                return true;
            }

            // Only a changed, non-empty macro prompts, and only when a message box service exists;
            // otherwise it is removed without asking.
            if (macro.IsModified && macro.MacroCommands.Count > 0 && messageBox != null)
            {
                var answer = messageBox.ShowMessageBox(new MessageBoxParameters(
                    $"Do you want to save the changes to the macro \"{macro.Name}\"?", "Macro", MessageBoxButton.YesNoCancel, MessageBoxImage.Question));
                // Cancel, or a Yes whose save fails or whose save dialog is cancelled, keeps the
                // macro in the session.
                if (answer == MessageBoxResult.Cancel || (answer == MessageBoxResult.Yes && !SaveMacro(macro, false)))
                {
                    return false;
                }
            }

            if (ReferenceEquals(CurrentMacro, macro))
            {
                // Cleared first, so CurrentMacro does not refer to a macro the manager no longer
                // holds.
                CurrentMacro = null;
            }

            macroManager.RemoveMacro(macro);
            return true;
        }

        /// <summary>
        /// Saves a macro to its file, asking for one when it has none or <paramref name="saveAs"/> is set.
        /// </summary>
        public bool SaveMacro(Macro macro, bool saveAs)
        {
            var path = macro.Path;
            // For example, a new macro named "Untitled Macro" has no path, so the dialog opens
            // with that name as the file name.
            if (saveAs || string.IsNullOrEmpty(path))
            {
                var parameters = new SaveFileDialogParameters
                {
                    Title = "Save Macro",
                    FilterEntries = { FilterEntries.Macro },
                    OverwritePrompt = true,
                    FilePath = macro.Name
                };

                // A missing dialog service counts like a cancelled dialog: nothing is written.
                if (fileDialog == null || !fileDialog.ShowSaveFileDialog(parameters))
                {
                    return false;
                }

                path = parameters.FilePath;
            }

            if (!macroManager.SaveMacro(macro, path))
            {
                return false;
            }

            // Path and flag change only after a successful write, so a failed save leaves the
            // macro marked modified.
            macro.Path = path;
            macro.IsModified = false;
            return true;
        }

        /// <summary>
        /// Opens a macro file into the session and plays it (the command line's macro arguments).
        /// </summary>
        /// <returns>true when every command ran.</returns>
        public bool PlayMacroFile(string macroFilePath)
        {
            if (string.IsNullOrEmpty(macroFilePath) || !File.Exists(macroFilePath))
            {
                // Nothing is added to the session for a missing file.
                return false;
            }

            var macro = macroManager.OpenMacro(macroFilePath);
            AddMacro(macro);
            CurrentMacro = macro;
            // While IsPlaying is true, RecordTransaction ignores the macro's own transactions. The
            // finally block resets the flag even when playing throws.
            IsPlaying = true;
            try
            {
                // A play that pauses at a breakpoint also returns true here.
                return Play(macro);
            }
            finally
            {
                IsPlaying = false;
            }
        }

        public bool Play(Macro macro)
        {
            return macro != null && Play(macro, macro.MacroCommands);
        }

        /// <summary>
        /// Plays the given commands of a macro in order. A command with a breakpoint (after the first) pauses the
        /// play until <see cref="ContinuePlayCommand"/>; the first failing command stops it.
        /// </summary>
        /// <returns>true when every command ran.</returns>
        public bool Play(Macro macro, IEnumerable<MacroCommand> commands)
        {
            if (macro == null)
            {
                return false;
            }

            var toPlay = commands.ToList();
            // Clears the states left by an earlier run before this one starts.
            toPlay.ForEach(c => c.State = MacroCommandState.Idle);
            IsPlayPaused = false;
            return PlayFrom(macro, toPlay);
        }

        /// <summary>
        /// Gives the subsystems of the system that hold the command's target below their own node.
        /// </summary>
        public IEnumerable<EvalSubsystem> MatchingSubsystems(MacroCommand command)
        {
            // Only the first EvalSystem under the root is searched.
            var system = objectStore.RootNode.Children.OfType<EvalSystem>().FirstOrDefault();
            if (system == null || command == null || string.IsNullOrEmpty(command.TargetPath))
            {
                return Enumerable.Empty<EvalSubsystem>();
            }

            var belowSubsystem = NodePath.TrimParent(command.TargetPath);
            // A subsystem matches when the store holds a node at the subsystem's path followed by
            // the part of the target path that TrimParent leaves.
            return system.Children.OfType<EvalSubsystem>().Where(ss => objectStore.TryGetObject(ss.GetPath() + belowSubsystem, out _)).ToList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Done regardless of IsRecording; removing a handler that is not attached has no
                // effect.
                transactionManager.TransactionStarting -= RecordTransaction;
            }

            base.Dispose(disposing);
        }

        private bool PlayFrom(Macro macro, List<MacroCommand> commands)
        {
            MacroCommand last = null;
            for (var i = 0; i < commands.Count; i++)
            {
                var command = commands[i];
                // For example, with commands A, B[break] and C: A runs, at i = 1 the play pauses
                // with [B, C] parked and reports true. A breakpoint on the first command never
                // pauses.
                if (i > 0 && command.Breakpoint)
                {
                    pausedMacro = macro;
                    pausedCommands = commands.Skip(i).ToList();
                    IsPlayPaused = true;
                    return true;
                }

                try
                {
                    // The previous command is passed along so that a command without its own
                    // context runs on the previous command's context.
                    macroManager.PlayMacroCommand(macro, command, last, false);
                }
                catch (Exception)
                {
                    // PlayMacroCommand has already stored the error and state on the command; the
                    // remaining commands are not run.
                    return false;
                }

                last = command;
            }

            return true;
        }

        private void PlayCurrentMacro()
        {
            IsPlaying = true;
            try
            {
                Play(CurrentMacro);
            }
            finally
            {
                IsPlaying = false;
            }
        }

        private void ContinuePlay()
        {
            // Read before the flags change, so a StopPlay arriving later does not alter this run.
            var commands = pausedCommands;
            IsPlayPaused = false;
            IsPlaying = true;
            try
            {
                // The breakpoint line itself runs now; the next breakpoint pauses again.
                if (commands.Count > 0)
                {
                    var first = commands[0];
                    // No previous command is passed, so the resumed breakpoint command cannot take
                    // the context of the command before the pause.
                    macroManager.PlayMacroCommand(pausedMacro, first, null, false);
                    // The rest runs like a normal play and pauses again at its next breakpoint
                    // after its first command.
                    PlayFrom(pausedMacro, commands.Skip(1).ToList());
                }
            }
            catch (Exception)
            {
                // The command keeps its error state for the view.
            }
            finally
            {
                IsPlaying = false;
            }
        }

        private void StopPlay()
        {
            // With the parked commands dropped, a later ContinuePlay runs nothing.
            pausedCommands = new List<MacroCommand>();
            pausedMacro = null;
            IsPlayPaused = false;
            IsPlaying = false;
        }

        private void RecordTransaction(object sender, TransactionEventArgs args)
        {
            var macro = CurrentMacro;
            // Silent transactions, transactions started while a macro plays, and transactions
            // nested deeper than RecordDepth are not recorded.
            if (macro == null || !IsRecording || IsPlaying || args.IsSilent || args.Level > RecordDepth)
            {
                return;
            }

            // For example, with RecordDepth 1, a level 0 transaction is expanded, a level 1
            // transaction is recorded but not expanded, and a level 2 transaction is ignored.
            args.Transaction.Expand = args.Level < RecordDepth;
            var command = new MacroCommand(args.Transaction, args.ThreadId, args.Level);
            if (recordingContext != null && SynchronizationContext.Current != recordingContext)
            {
                // The macro and command are captured now, so the posted add goes to the macro that
                // was current when the transaction started.
                recordingContext.Post(o => macro.MacroCommands.Add(command), null);
            }
            else
            {
                macro.MacroCommands.Add(command);
            }
        }

        private void OnBusyChanged()
        {
            // All of these properties are computed from the busy flags, so they are re-raised
            // together whenever one flag changes.
            OnPropertyChanged(nameof(IsBusy));
            OnPropertyChanged(nameof(IsIdle));
            OnPropertyChanged(nameof(CanPlay));
            OnPropertyChanged(nameof(CanRecord));
            OnPropertyChanged(nameof(CanStop));
        }
    }
}
