/*
 * Backs a script editor panel. It holds the active script node, mirrors its runner's state into
 * bindable flags, and exposes commands that run, stop, save and generate the script through
 * transactions. Setting ActiveScript is the hub: it unhooks the old script's events, attaches to
 * the new runner's StatusChanged through the mediator, reloads the runner type id options and
 * selection, looks up a generator, and reloads the log. Log lines come from the script's log
 * observer into an observable collection guarded by a lock registered for WPF collection
 * synchronization, so lines added from threads other than the UI thread can still be bound. A run
 * executes on a thread-pool task; the playing flags are cleared either when that task ends with
 * the runner no longer Running, or later when the runner reports a non-Running status. The editing
 * toolbar actions only raise ToolbarCommandClicked with an action name.
 */
namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Evaluation.Extensions;
    using DortaTor.Csa.Evaluation.UI.Interfaces;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.IOSupport;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Scripting;
    using DortaTor.Csa.Scripting.Transactions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Controls;
    using DortaTor.Csa.UI.Dialogs;
    using DortaTor.Csa.UI.ViewModels;
    using DortaTor.Csa.Validation;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using System.Windows.Input;
    using Command = DortaTor.Csa.UI.Controls.Command;

    public class ScriptNodeViewModel : ViewModelBase, IScriptRunnerViewModel
    {
        /// <summary>
        /// Caps how many lines ReloadLogData asks the log observer for when a script becomes
        /// active; lines appended later by AddLine are not counted against it.
        /// </summary>
        private readonly int maxLinesToDisplay = 1000;
        private readonly IFileDialogService fileDialog;
        private readonly ScriptManager manager;
        /// <summary>
        /// Shared by Save and Save As. CheckFilterEntries rebuilds its filter list before each
        /// display, while the folder and path stay in it between saves.
        /// </summary>
        private readonly SaveFileDialogParameters saveFileParms = new SaveFileDialogParameters
        {
            Title = "Save Script",
            FilterEntries = { FilterEntries.All },
            OverwritePrompt = true,
            InitialDirectory = string.Empty
        };
        private readonly EventMediator mediator;
        /// <summary>
        /// The one lock for every change to logLines; it is registered with BindingOperations, so
        /// WPF takes the same lock when it enumerates the collection for a bound view.
        /// </summary>
        private readonly object collectionLockObj = new object();

        // UI control properties.
        private bool isEnabled;
        private bool canGenerate;
        private bool isPlaying;
        private IScriptNode activeScript;
        private bool isPlayingExternal;
        private IScriptRunner scriptRunner;
        private string selectedScriptTypeId;
        private IEnumerable<string> scriptTypeIdOptions;
        /// <summary>
        /// Reused for every runner switch made through SelectedScriptTypeId; its ScriptTypeId and
        /// Context are overwritten before each execution.
        /// </summary>
        private SelectScriptRunnerTransaction selectRunner;
        private bool isDisposed;
        private AutoComplete autoCompleteManager;
        /// <summary>
        /// Set together with generatorFilterEntries by SetGenerateOptions, and only when the
        /// manager has a generator for the active script's type id; when none is found both keep
        /// their previous values and only canGenerate changes.
        /// </summary>
        private IScriptGenerator generator;
        private List<FilterEntry> generatorFilterEntries;
        private ObservableCollection<string> logLines;

        public ScriptNodeViewModel(
            ScriptManager manager,
            IFileDialogService fileDialog,
            EventMediator mediator,
            AutoComplete autocomplete)
        {
            // The three services used later are null-checked; autocomplete is stored without a
            // check, and AutoCompleteListProviders reads through it.
            manager.AssertNotNull(nameof(manager));
            fileDialog.AssertNotNull(nameof(fileDialog));
            mediator.AssertNotNull(nameof(mediator));

            this.fileDialog = fileDialog;
            this.manager = manager;
            this.mediator = mediator;
            this.logLines = new ObservableCollection<string>();
            // Registers the lock right after the collection is created and before any handler can
            // add lines.
            BindingOperations.EnableCollectionSynchronization(this.logLines, this.collectionLockObj);
            this.manager.IsEnabledChanged += this.HandleManagerEnabledChanged;
            this.manager.ScriptTypeIdsChanged += this.HandleScriptTypeIdsChanged;
            // Takes the manager's current state once; later changes arrive through
            // HandleManagerEnabledChanged.
            this.IsEnabled = this.manager.IsEnabled;

            this.selectRunner = TransactionManager.TransactionBroker.Create<SelectScriptRunnerTransaction>();
            // Each play command gets its own RunScriptTransaction, so in-process and
            // out-of-process runs keep separate transaction state. In-process play needs CanPlay,
            // no external run, and a runner that allows in-process execution; with no runner the
            // null-coalescing gives false.
            var runScriptTransaction = TransactionManager.TransactionBroker.Create<RunScriptTransaction>();
            this.PlayCommand = new TransactionCommandViewModel(
                runScriptTransaction,
                new AsyncCommand(
                    this,
                    ex => { },
                    o => this.CanPlay && !this.IsPlayingExternal && (this.scriptRunner?.CanExecuteInProcess ?? false),
                    o => this.DoPlayCommand(runScriptTransaction, true)));

            // Mirror of the in-process command: it needs CanPlayExternal, no in-process run, and a
            // runner that allows out-of-process execution.
            var runScriptExtTransaction = TransactionManager.TransactionBroker.Create<RunScriptTransaction>();
            this.PlayExternalCommand = new TransactionCommandViewModel(
                runScriptExtTransaction,
                new AsyncCommand(
                    this,
                    ex => { },
                    o => this.CanPlayExternal && !this.IsPlaying && (this.scriptRunner?.CanExecuteOutOfProcess ?? false),
                    o => this.DoPlayCommand(runScriptExtTransaction, false)));
            // Stop is offered while either kind of run is in progress and the manager is enabled.
            this.StopPlayCommand = new Command(this, o => this.IsEnabled && this.CanStop, o => this.DoStopPlay());
            // Save needs a path already stored on the script, while Save As needs only an active
            // script; both are blocked while any run is in progress.
            this.SaveCommand = new Command(this, o => !this.IsBusy && this.ActiveScript != null && this.ActiveScript.FilePath != null, o => this.DoSaveScript());
            this.SaveAsCommand = new Command(this, o => !this.IsBusy && this.ActiveScript != null, o => this.DoSaveScript(true));
            // The editing commands can always execute and only raise ToolbarCommandClicked with
            // the action name as the sender, leaving the actual edit to whoever handles the event.
            this.UndoCommand = new Command(this, o => true, o => this.ToolbarCommandClicked?.Invoke("Undo", new EventArgs()));
            this.RedoCommand = new Command(this, o => true, o => this.ToolbarCommandClicked?.Invoke("Redo", new EventArgs()));
            this.IndentCommand = new Command(this, o => true, o => this.ToolbarCommandClicked?.Invoke("Indent", new EventArgs()));
            this.OutdentCommand = new Command(this, o => true, o => this.ToolbarCommandClicked?.Invoke("Outdent", new EventArgs()));
            this.CommentCommand = new Command(this, o => true, o => this.ToolbarCommandClicked?.Invoke("Comment", new EventArgs()));
            this.UncommentCommand = new Command(this, o => true, o => this.ToolbarCommandClicked?.Invoke("Uncomment", new EventArgs()));
            // The command parameter is converted with ToString; a null parameter passes null so
            // all languages are shown.
            this.GenerateCommand = new Command(this, o => this.CanGenerate, o => this.DoGenerate(o?.ToString()));
            this.autoCompleteManager = autocomplete;
        }

        /// <summary>
        /// Fills the view model with fixed sample data: three type ids, one log line, and a script
        /// node with a sample runner. It creates no manager, mediator or file dialog, so every
        /// command here is a no-op.
        /// </summary>
        internal ScriptNodeViewModel()
        {
            this.IsEnabled = false;
            var noOpCommand = new Command(this, o => true, o => { });
            this.PlayCommand = new TransactionCommandViewModel(noOpCommand);
            this.PlayExternalCommand = new TransactionCommandViewModel(noOpCommand);
            this.StopPlayCommand = this.ContinuePlayCommand = this.SaveCommand = this.SaveAsCommand = this.DeleteCommand = noOpCommand;
            this.logLines = new ObservableCollection<string>();
            BindingOperations.EnableCollectionSynchronization(this.logLines, this.collectionLockObj);
            lock (this.collectionLockObj)
            {
                this.logLines.Add("This is a test long line");
            }

            this.ScriptTypeIdOptions = new[] { "ScriptId1", "ScriptId2", "ScriptId3" };
            // activeScript is still null at this point, so the SelectedScriptTypeId setter skips
            // the runner transaction.
            this.SelectedScriptTypeId = this.ScriptTypeIdOptions.FirstOrDefault();
            var testRunner = new StandardScriptRunner();
            testRunner.Init(this.SelectedScriptTypeId, "Python", new System.Uri("C:\\"), new string[0]);
            // Assigns the field rather than ActiveScript, so no event handlers are attached and no
            // log is reloaded.
            this.activeScript = new ScriptNode(testRunner, "Script Name", "Some code here", new string[0], new FileStreamProvider());
        }

        /// <summary>
        /// Raised by the editing commands with the action name string as the sender and an empty
        /// EventArgs.
        /// </summary>
        public event EventHandler ToolbarCommandClicked;

        public TransactionCommandViewModel PlayCommand { get; private set; }

        public TransactionCommandViewModel PlayExternalCommand { get; private set; }

        public ICommand StopPlayCommand { get; }

        public ICommand ContinuePlayCommand { get; }  // Not supported by scripts.

        public ICommand ClearCommand { get; }  // Not supported by scripts.

        public ICommand SaveCommand { get; }

        public ICommand SaveAsCommand { get; }

        public ICommand DeleteCommand { get; }  // Not supported by scripts.

        public ICommand UndoCommand { get; }

        public ICommand RedoCommand { get; }

        public ICommand IndentCommand { get; }
        public ICommand OutdentCommand { get; }
        public ICommand CommentCommand { get; }
        public ICommand UncommentCommand { get; }
        public ICommand GenerateCommand { get; }

        public ObservableCollection<string> LogLines
        {
            get
            {
                return this.logLines;
            }

            set
            {
                this.SetPropertyValue(ref this.logLines, value, nameof(this.LogLines));
            }
        }

        public IEnumerable<IAutoCompleteListProvider> AutoCompleteListProviders
        {
            get
            {
                return this.autoCompleteManager.AutoCompleteListProviders;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether command controls are enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged(nameof(this.IsEnabled));
                    // CanPlay is derived from IsEnabled, so its bindings are refreshed as well.
                    this.OnPropertyChanged(nameof(this.CanPlay));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the script can generate output to another format.
        /// </summary>
        public bool CanGenerate
        {
            get
            {
                return this.canGenerate;
            }

            set
            {
                // Notifies only on a real change; SetGenerateOptions writes the backing field
                // directly and does not go through here.
                if (this.CanGenerate != value)
                {
                    this.canGenerate = value;
                    this.OnPropertyChanged(nameof(this.CanGenerate));
                }
            }
        }

        /// <summary>
        /// Gets a list of options to generate in different languages
        /// </summary>
        public IEnumerable<string> GenerateOptions
        {
            get
            {
                // With no generator, an empty list is returned, so this getter reads
                // generatorFilterEntries only after a generator was found.
                if (!this.CanGenerate)
                {
                    return new List<string>();
                }

                // Each entry's FileType becomes one option; DoGenerate later matches the chosen
                // string against the same FileType values.
                return this.generatorFilterEntries.Select(entry => entry.FileType).ToList();
            }
        }

        public bool IsPlaying
        {
            get
            {
                return this.isPlaying;
            }

            set
            {
                if (this.isPlaying != value)
                {
                    // Every derived flag that reads isPlaying is notified, so bound buttons query
                    // their state again.
                    this.isPlaying = value;
                    this.OnPropertyChanged(nameof(this.IsPlaying));
                    this.OnPropertyChanged(nameof(this.IsBusy));
                    this.OnPropertyChanged(nameof(this.IsIdle));
                    this.OnPropertyChanged(nameof(this.CanPlay));
                    this.OnPropertyChanged(nameof(this.CanStop));
                }
            }
        }

        public bool IsPlayingExternal
        {
            get
            {
                return this.isPlayingExternal;
            }

            set
            {
                if (this.isPlayingExternal != value)
                {
                    this.isPlayingExternal = value;
                    this.OnPropertyChanged(nameof(this.IsPlayingExternal));
                    // IsBusy reads this flag too; IsIdle is notified as well, although it reads only IsPlaying.
                    this.OnPropertyChanged(nameof(this.IsBusy));
                    this.OnPropertyChanged(nameof(this.IsIdle));
                    this.OnPropertyChanged(nameof(this.CanPlayExternal));
                    this.OnPropertyChanged(nameof(this.CanStop));
                }
            }
        }

        public bool IsPlayPaused { get; set; }

        /// <summary>
        /// Computes the same value as CanStop: true while either kind of run is active.
        /// </summary>
        public bool IsBusy
        {
            get { return this.IsPlaying || this.IsPlayingExternal; }
        }

        public bool IsIdle
        {
            // Reflects only in-process runs; an external run still counts as idle here.
            get { return !this.IsPlaying; }
        }

        public bool CanPlay
        {
            get { return this.IsEnabled && !this.IsPlaying; }
        }

        public bool CanPlayExternal
        {
            // CanPlay and CanPlayExternal each ignore the other kind of run; the play commands'
            // CanExecute lambdas add that cross-check.
            get { return this.IsEnabled && !this.IsPlayingExternal; }
        }

        public bool CanStop
        {
            get { return this.IsPlaying || this.IsPlayingExternal; }
        }


        public IScriptNode ActiveScript
        {
            get
            {
                return this.activeScript;
            }

            set
            {
                // Reference comparison, so assigning the same node again does nothing, not even a
                // log reload.
                if (!ReferenceEquals(this.activeScript, value))
                {
                    // The script can't be swapped while either kind of run is active; this applies
                    // to assigning null as well.
                    if (this.IsPlaying || this.IsPlayingExternal)
                    {
                        throw new InvalidOperationException("The active script may not be changed while playing is in progress!");
                    }

                    // Detaches from the old script before the field changes, so its runner
                    // switches and log entries stop reaching this view model.
                    this.activeScript.RunIfNotNull(
                        s =>
                        {
                            s.ScriptRunnerChanged -= this.HandleScriptRunnerChanged;
                            s.LogObserver.LogEntryAdded -= this.HandleOnLogEntryAdded;
                        });
                    this.activeScript = value;
                    // Runs after the field is assigned, so the SelectedScriptTypeId setter it
                    // triggers compares against the new script. For null, it only drops the old
                    // runner's StatusChanged subscription.
                    this.UpdateScriptRunner(value?.ScriptRunner);
                    this.activeScript.RunIfNotNull(
                        s =>
                        {
                            s.ScriptRunnerChanged += this.HandleScriptRunnerChanged;
                            s.LogObserver.LogEntryAdded += this.HandleOnLogEntryAdded;
                            // Options are listed for the new script's language, the selection
                            // follows its runner's type id, and SetGenerateOptions then looks up a
                            // generator for the script's type id.
                            this.ScriptTypeIdOptions = this.manager.ListScriptTypeIds(s.ScriptLanguage).ToList();
                            this.SelectedScriptTypeId = s.ScriptRunner.ScriptTypeId;
                            this.SetGenerateOptions();
                        });
                    // Also runs when the value is null, which just empties the log.
                    this.ReloadLogData();
                    this.OnPropertyChanged(nameof(this.ActiveScript));
                }
            }
        }

        public string SelectedScriptTypeId
        {
            get
            {
                return this.selectedScriptTypeId;
            }
            set
            {
                // Uses a case-sensitive string comparison, while the check against the script
                // ignores case. Example: with script type id "Abc", choosing "abc" updates the
                // field and raises the notification, but no runner transaction runs.
                if (this.selectedScriptTypeId != value)
                {
                    this.selectedScriptTypeId = value;

                    // A selection that differs from the script starts a runner switch. If it
                    // fails, the new selection stays and is marked with a NotAvailable validation
                    // error instead of throwing; DoPlayCommand then refuses to run.
                    if (this.ActiveScript != null && !this.selectedScriptTypeId.EqualsIgnoreCase(this.ActiveScript.ScriptTypeId))
                    {
                        // Clears any earlier error first, so a successful switch removes a stale
                        // message.
                        this.Validation.ClearErrors(() => this.SelectedScriptTypeId);
                        this.selectRunner.ScriptTypeId = this.SelectedScriptTypeId;
                        this.selectRunner.Context = this.ActiveScript;
                        TransactionManager.ExecuteTransaction(this.selectRunner);
                        if (this.selectRunner.HasException)
                        {
                            this.Validation.AddError(() => this.SelectedScriptTypeId, ValidationMessageCode.NotAvailable, "The selected Script Runner is not available");
                        }
                    }

                    this.OnPropertyChanged(nameof(this.SelectedScriptTypeId));
                }
            }
        }

        public bool HasScriptTypeIdOptions
        {
            // ScriptTypeIdOptions must already be set, by an active script or the parameterless
            // constructor, before this is read.
            get { return this.ScriptTypeIdOptions.Any(); }
        }

        public IEnumerable<string> ScriptTypeIdOptions
        {
            get { return this.scriptTypeIdOptions; }
            private set
            {
                this.scriptTypeIdOptions = value;
                this.OnPropertyChanged(nameof(this.ScriptTypeIdOptions));
                this.OnPropertyChanged(nameof(this.HasScriptTypeIdOptions));
            }
        }

        /// <summary>
        /// Callback used to provide autocomplete options.
        /// </summary>
        /// <param name="line">The line being edited.</param>
        /// <param name="positionInLine">The position of the insert cursor.</param>
        /// <param name="lengthToReplace">The amount of text to replace in the line.</param>
        /// <param name="showAsToolTip">True to show the options as a tool tip. False to show in the drop down. Modifies the return value.</param>
        /// <param name="highlightStart">The highlight start position for the text. Modifies the return value.</param>
        /// <param name="highlightEnd">The highlight end position. Modifies the return value.</param>
        /// <returns>The text to show (can include \n characters. Empty means nothing should be shown).</returns>
        public string GetAutoCompleteOptions(
            string line,
            int positionInLine,
            out int lengthToReplace,
            out bool showAsToolTip,
            out int highlightStart,
            out int highlightEnd)
        {
            // Out values are reset first, so the empty-string result comes with zeros and false.
            lengthToReplace = 0;
            highlightStart = highlightEnd = 0;
            showAsToolTip = false;
            // The language passed to the providers is fixed to "Python" whatever the script's
            // language.
            var options = this.AutoCompleteListProviders.Where(p => p.HasOptions(line, positionInLine, "Python")).ToList();
            if (options.Any())
            {
                // Drop-down providers take precedence. The first one's options are joined with
                // '|', and its LengthEntered tells the editor how many typed characters to
                // replace. Example: options print and property with LengthEntered 2 give
                // "print|property", replacing 2 characters.
                var dropDownOptions = options.Where(p => !p.ShowAsToolTip).ToList();
                if (dropDownOptions.Any())
                {
                    var option = dropDownOptions.FirstOrDefault();
                    lengthToReplace = option.LengthEntered;
                    return string.Join("|", option.Options);
                }

                // Only tool-tip providers matched: the first one's options are joined with
                // newlines, its highlight range is returned, and lengthToReplace stays 0.
                showAsToolTip = true;
                var firstOption = options.FirstOrDefault();
                highlightStart = firstOption.HighlightStart;
                highlightEnd = firstOption.HighlightEnd;
                return string.Join("\n", firstOption.Options);
            }

            return string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            // isDisposed stops work on repeated calls; manager handlers are detached first so
            // manager events no longer reach this object.
            if (disposing && !this.isDisposed)
            {
                this.manager.IsEnabledChanged -= this.HandleManagerEnabledChanged;
                this.manager.ScriptTypeIdsChanged -= this.HandleScriptTypeIdsChanged;
                // Goes through the ActiveScript setter, which unhooks the script's events and the
                // runner's StatusChanged handler and empties the log.
                this.ActiveScript = null;
                this.PlayCommand?.Dispose();
                this.PlayCommand = null;
                this.PlayExternalCommand?.Dispose();
                this.PlayExternalCommand = null;
                this.selectRunner = null;
                this.isDisposed = true;
                lock (this.collectionLockObj)
                {
                    this.logLines.Clear();
                }

                this.logLines = null;
            }

            base.Dispose(disposing);
        }

        private async Task DoPlayCommand(RunScriptTransaction runScript, bool inProcess)
        {
            // Both flags are set before the log is cleared and the worker starts, so both play
            // commands' CanExecute see the run at once. Example: inProcess false gives IsPlaying
            // false and IsPlayingExternal true.
            this.IsPlaying = inProcess;
            this.IsPlayingExternal = !inProcess;
            lock (this.collectionLockObj)
            {
                this.logLines.Clear();
            }

            try
            {
                // Refuses to run when the selection and the script's type id differ, which happens
                // after a failed runner switch; the finally block still resets the flags.
                if (!this.selectedScriptTypeId.EqualsIgnoreCase(this.ActiveScript.ScriptTypeId))
                {
                    throw new InvalidOperationException("The current Script Runner selection is invalid!");
                }

                // The transaction runs on a thread-pool thread, so the calling thread is not
                // blocked. TryThrow rethrows a transaction failure inside the task so the await
                // sees it, and ConfigureAwait(true) resumes on the captured context, where the
                // finally block raises its property changes.
                await Task.Factory.StartNew(
                    () =>
                    {
                        this.ActiveScript.InProcess = inProcess;
                        runScript.Context = this.ActiveScript;
                        runScript.InProcess = inProcess;
                        TransactionManager.ExecuteTransaction(runScript);
                        runScript.TryThrow();
                    },
                    CancellationToken.None,
                    TaskCreationOptions.None,
                    TaskScheduler.Default).ConfigureAwait(true);
            }
            finally
            {
                // If the runner still reports Running when the transaction returns, the flags stay
                // set and HandleRunnerStatusChange clears them once the status moves on.
                if (this.scriptRunner.Status != ScriptRunnerStatus.Running)
                {
                    this.IsPlaying = false;
                    this.IsPlayingExternal = false;
                }
            }
        }

        private void DoStopPlay()
        {
            // Creates a fresh stop transaction per click for the active script; TryThrow passes a
            // failure on to the command.
            var stopRunning = TransactionManager.TransactionBroker.Create<StopScriptTransaction>();
            stopRunning.Context = this.ActiveScript;
            TransactionManager.ExecuteTransaction(stopRunning);
            stopRunning.TryThrow();
        }

        private void DoSaveScript(bool saveAs = false)
        {
            var saveScript = TransactionManager.TransactionBroker.Create<SaveScriptTransaction>();
            // There are three cases. Save As or no stored path shows the dialog. A stored path
            // whose file no longer exists shows the dialog seeded with that path and its folder.
            // Otherwise the script is saved straight to its existing local path.
            if (saveAs || this.ActiveScript.FilePath == null)
            {
                // The default scripts folder is used only while no folder is set; later dialogs
                // start from whatever saveFileParms holds.
                if (string.IsNullOrEmpty(this.saveFileParms.InitialDirectory))
                {
                    this.saveFileParms.InitialDirectory = ApplicationDataPathSettings.DefaultScriptsFolder;
                }

                this.CheckFilterEntries();
                if (!this.fileDialog.ShowSaveFileDialog(this.saveFileParms))
                {
                    return;  // user cancelled.
                }

                saveScript.FilePath = this.saveFileParms.FilePath;
            }
            else if (!File.Exists(this.ActiveScript.FilePath.LocalPath))
            {
                this.saveFileParms.FilePath = this.ActiveScript.FilePath.LocalPath;
                this.saveFileParms.InitialDirectory = Path.GetDirectoryName(this.saveFileParms.FilePath);
                this.CheckFilterEntries();
                if (!this.fileDialog.ShowSaveFileDialog(this.saveFileParms))
                {
                    return;  // user cancelled.
                }

                saveScript.FilePath = this.saveFileParms.FilePath;
            }
            else
            {
                saveScript.FilePath = this.ActiveScript.FilePath.LocalPath;
            }

            saveScript.Context = this.ActiveScript;
            TransactionManager.ExecuteTransaction(saveScript);
            saveScript.TryThrow();
        }

        /// <summary>
        /// Handles the toolbar "Generate" button.
        /// </summary>
        /// <param name="language">The language to generate. If null, all languages will be shown.</param>
        private void DoGenerate(string language = null)
        {
            // Builds fresh parameters for each call, unlike saveFileParms, and always starts in
            // the default scripts folder.
            SaveFileDialogParameters parms = new SaveFileDialogParameters
            {
                Title = "Generate Script",
                OverwritePrompt = true,
                InitialDirectory = ApplicationDataPathSettings.DefaultScriptsFolder,
            };
            parms.FilterEntries.Clear();
            // A null or empty language lists every generator filter; otherwise only the entry
            // whose FileType matches ordinally is added.
            if (string.IsNullOrEmpty(language))
            {
                foreach (var entry in this.generatorFilterEntries)
                {
                    parms.FilterEntries.Add(entry);
                }
            }
            else
            {
                parms.FilterEntries.Add(this.generatorFilterEntries.FirstOrDefault(entry => entry.FileType.EqualsOrdinal(language)));
            }

            if (this.fileDialog.ShowSaveFileDialog(parms))
            {
                // FilterIndex is used directly as the index into the filter list built above; the
                // chosen entry's FileType becomes the generator language, and the dialog's path
                // becomes its output file.
                var entry = parms.FilterEntries.ElementAt(parms.FilterIndex);
                this.generator.GenerateLanguage = entry.FileType;
                this.generator.FilePath = parms.FilePath;
                this.generator.Generate(this.ActiveScript);
            }
        }

        /// <summary>
        /// Make sure our filter entries are correct for the scriptRunner
        /// </summary>
        private void CheckFilterEntries()
        {
            // Example: a runner with its own filter produces that filter followed by All; a runner
            // whose filter already equals All produces just All, without a duplicate entry.
            this.saveFileParms.FilterEntries.Clear();
            if (this.ActiveScript.ScriptRunner.FileFilter != FilterEntries.All)
            {
                this.saveFileParms.FilterEntries.Add(this.ActiveScript.ScriptRunner.FileFilter);
            }

            this.saveFileParms.FilterEntries.Add(FilterEntries.All);
        }

        private void HandleManagerEnabledChanged(object sender, EventArgs e)
        {
            // Copies the manager's flag through the IsEnabled setter, so CanPlay is notified as
            // well.
            this.IsEnabled = this.manager.IsEnabled;
        }

        private void HandleOnLogEntryAdded(object sender, EventArgs<string> args)
        {
            // Reached from the active script's log observer; the line is appended under the shared
            // lock.
            this.AddLine(args.Data);
        }

        private void HandleRunnerStatusChange(object sender, EventArgs<ScriptRunnerStatus> e)
        {
            // Any non-Running status clears both flags, whichever kind of run was active; this
            // handler ends runs that were still Running when DoPlayCommand returned. It is reached
            // through the wrapper the mediator creates in UpdateScriptRunner.
            if (e.Data != ScriptRunnerStatus.Running)
            {
                this.IsPlaying = false;
                this.IsPlayingExternal = false;
            }
        }

        private void UpdateScriptRunner(IScriptRunner updatedRunner)
        {
            // Returns early for the same runner, so the StatusChanged handler is not attached
            // twice.
            if (ReferenceEquals(this.scriptRunner, updatedRunner))
            {
                return;
            }

            if (this.scriptRunner != null)
            {
                // Gets the wrapper for this handler method back from the mediator and detaches it
                // from the old runner.
                this.scriptRunner.StatusChanged -= this.mediator.RemoveHandler<EventArgs<ScriptRunnerStatus>>(this.HandleRunnerStatusChange).CallBack;
            }

            this.scriptRunner = updatedRunner;
            if (this.scriptRunner != null)
            {
                this.scriptRunner.StatusChanged += this.mediator.CreateHandler<EventArgs<ScriptRunnerStatus>>(this.HandleRunnerStatusChange).CallBack;
                // Keeps the selection in step with whichever runner the script now uses.
                this.SelectedScriptTypeId = this.scriptRunner.ScriptTypeId;
            }
        }

        private void HandleScriptRunnerChanged(object sender, EventArgs e)
        {
            // Raised by the active script when its runner changes; it moves the StatusChanged
            // subscription and the selection to the new runner.
            this.UpdateScriptRunner(this.ActiveScript?.ScriptRunner);
        }

        private void HandleScriptTypeIdsChanged(object sender, EventArgs e)
        {
            // Ignored with no active script. The current runner's id is kept as the selection, and
            // the first listed option is used only when there is no runner.
            if (this.ActiveScript != null)
            {
                this.ScriptTypeIdOptions = this.manager.ListScriptTypeIds(this.ActiveScript.ScriptLanguage);
                this.SelectedScriptTypeId = this.scriptRunner?.ScriptTypeId ?? this.ScriptTypeIdOptions.FirstOrDefault();
            }
        }

        private void ReloadLogData()
        {
            // Clears the log, then refills it one line at a time under the lock, so a binding can
            // briefly see a partly filled list.
            lock (this.collectionLockObj)
            {
                this.logLines.Clear();
            }

            try
            {
                // With no active script or no log observer, the null-conditional chain skips
                // reading and the log stays empty.
                this.ActiveScript?.LogObserver?.GetLines(this.maxLinesToDisplay).ForEach(line =>
                {
                    lock (this.collectionLockObj)
                    {
                        this.logLines.Add(line);
                    }
                });
            }
            catch (IOException e)
            {
                // An IOException from reading the log is traced, and any lines already added stay
                // in the list.
                TraceLogger.WriteLine($"Error getting log lines:{Environment.NewLine}{e}");
            }
        }

        /// <summary>
        /// Called from the log observer's event, which may be on another thread; the lock is the
        /// one registered for binding.
        /// </summary>
        private void AddLine(string line)
        {
            lock (this.collectionLockObj)
            {
                this.logLines.Add(line);
            }
        }

        /// <summary>
        /// Needs a non-null ActiveScript; here it is called from the ActiveScript setter only when
        /// a script is set.
        /// </summary>
        private void SetGenerateOptions()
        {
            if (this.manager.TryGetGenerator(this.ActiveScript.ScriptTypeId, out var gen))
            {
                this.generator = gen;
                // Writes the backing field rather than the property, so no PropertyChanged for
                // CanGenerate is raised here.
                this.canGenerate = true;
                this.generatorFilterEntries = gen.FilterEntries;
            }
            else
            {
                this.canGenerate = false;
            }
        }
    }
}
