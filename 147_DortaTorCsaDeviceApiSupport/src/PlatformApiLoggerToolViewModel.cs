/*
 * Wraps the platform monitor's first platform provider in a PlatformApiLoggerViewModel and
 * rebuilds it whenever the monitor reports changed providers, while mirroring the script manager's
 * script type ids into ScriptTypeOptions and pushing the chosen one into the current logger. Two
 * commands go through TransactionManager: one opens user-picked script files and the other creates
 * a new script, and both then navigate to the resulting path. Handlers hooked to the monitor and
 * script manager in the constructor are unhooked in Dispose, which also disposes the current
 * logger.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// Represents the view model for the <see cref="PlatformApiLoggerToolView"/>.
    /// </summary>
    public sealed class PlatformApiLoggerToolViewModel : ViewModelBase
    {
        private readonly IFileDialogService fileDialog;
        private readonly IMessageBoxService messageBox;
        private PlatformApiLoggerViewModel platformLogger;
        private PlatformMonitor platformMonitor;
        /// <summary>
        /// Starts at the default scripts folder and, after each accepted open dialog, becomes the
        /// folder of the first chosen file, so the next dialog opens where the user last looked.
        /// </summary>
        private string openFileDir = ApplicationDataPathSettings.DefaultScriptsFolder;
        private string selectedScriptType;
        private ObjectStore objectStore;
        private IScriptManager scriptManager;
        private IEnumerable<string> scriptTypeOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformApiLoggerToolViewModel"/> class.
        /// </summary>
        /// <param name="platformMonitor">Instance of the <see cref="PlatformMonitor"/>.</param>
        /// <param name="fileDialog">
        /// The <see cref="IFileDialogService">file dialog service</see> used for opening and saving. Cannot be null.
        /// </param>
        /// <param name="messageBox">
        /// The <see cref="IMessageBoxService">message box</see> service used for showing alerts. Cannot be null.
        /// </param>
        public PlatformApiLoggerToolViewModel(PlatformMonitor platformMonitor, IFileDialogService fileDialog, IMessageBoxService messageBox, ObjectStore objectStore, IScriptManager scriptManager)
        {
            platformMonitor.AssertNotNull(nameof(platformMonitor));
            fileDialog.AssertNotNull(nameof(fileDialog));
            messageBox.AssertNotNull(nameof(messageBox));
            objectStore.AssertNotNull(nameof(objectStore));
            scriptManager.AssertNotNull(nameof(scriptManager));

            this.fileDialog = fileDialog;
            this.platformMonitor = platformMonitor;
            this.messageBox = messageBox;
            this.objectStore = objectStore;
            this.scriptManager = scriptManager;
            // Keeps ScriptTypeOptions in step with the script manager; the handler is removed in
            // Dispose so the manager stops referencing this instance.
            this.scriptManager.ScriptTypeIdsChanged += HandleScriptIdsChanged;

            // Runs before SelectedScriptType is set at 329, so the first logger is given a null
            // script type at 437 and receives the real value through the setter at 376 moments
            // later.
            RefreshPlatformLoggers();

            // Subscribed only after the first refresh, so the initial logger is built exactly once
            // by the constructor.
            this.platformMonitor.PlatformProvidersChanged += PlatformMonitorPlatformProvidersChanged;

            OpenScriptCommand = new Command(
                this,
                _ => true,
                _ =>
                {
                    this.DoOpenScript();
                });

            CreateScriptCommand = new Command(
                this,
                _ => true,
                _ =>
                {
                    this.DoCreateNew();
                });

            // ToList takes a snapshot, so the options do not change under the view until the
            // script manager raises its change event.
            this.ScriptTypeOptions = this.scriptManager.ListScriptTypeIds().ToList();
            this.SelectedScriptType = this.ScriptTypeOptions.FirstOrDefault();
        }

        /// <summary>
        /// Leaves every service field and both commands null; Dispose copes with this because it
        /// null-checks the monitor, script manager and logger.
        /// </summary>
        internal PlatformApiLoggerToolViewModel() { }

        /// <summary>
        /// Gets or sets the <see cref="IObjectNode">context</see> for the <see cref="PlatformApiLoggerToolViewModel"/>.
        /// </summary>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets the an <see cref="ICommand">command</see> for opening script files in the <see cref="PlatformApiLoggerToolView"/>.
        /// </summary>
        public ICommand OpenScriptCommand { get; }

        /// <summary>
        /// Gets the an <see cref="ICommand">command</see> for creating script files in the <see cref="PlatformApiLoggerToolView"/>.
        /// </summary>
        public Command CreateScriptCommand { get; }

        /// <summary>
        /// Gets or sets the collection of available script type options for the selected device.
        /// </summary>
        public IEnumerable<string> ScriptTypeOptions
        {
            get => this.scriptTypeOptions;
            set
            {
                // Compares references, not contents, so each fresh list from
                // HandleScriptIdsChanged raises PropertyChanged even if it holds the same ids.
                if (this.scriptTypeOptions != value)
                {
                    this.scriptTypeOptions = value;
                    this.OnPropertyChanged(nameof(this.ScriptTypeOptions));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ScriptTypeId of the selected script type.
        /// </summary>
        public string SelectedScriptType
        {
            get => this.selectedScriptType;
            set
            {
                if (this.selectedScriptType != value)
                {
                    this.selectedScriptType = value;
                    // Propagates the choice to the current logger; a logger created later picks it
                    // up at 437 instead.
                    this.PlatformLogger.RunIfNotNull(l => l.SelectedScriptType = value);
                    this.OnPropertyChanged(nameof(this.SelectedScriptType));
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PlatformApiLoggerViewModel"/> for the <see cref="PlatformMonitor"/> of <see cref="IServiceLocator">service locator</see> service.
        /// </summary>
        public PlatformApiLoggerViewModel PlatformLogger
        {
            get => this.platformLogger;
            private set
            {
                // No equality check here, so every assignment, including setting null, raises
                // PropertyChanged and the view rebinds.
                this.platformLogger = value;
                this.OnPropertyChanged(nameof(this.PlatformLogger));
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Fields are nulled after unhooking, so a second call skips the unsubscribe blocks and
            // only the null-conditional dispose of the logger runs.
            if (disposing)
            {
                if (this.platformMonitor != null)
                {
                    this.platformMonitor.PlatformProvidersChanged -= PlatformMonitorPlatformProvidersChanged;
                    this.platformMonitor = null;
                }

                if (this.scriptManager != null)
                {
                    this.scriptManager.ScriptTypeIdsChanged -= HandleScriptIdsChanged;
                    this.scriptManager = null;
                }

                this.platformLogger?.Dispose();
                this.platformLogger = null;
                this.objectStore = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles updating the platform providers when they update in the <see cref="PlatformMonitor"/> in the <see cref="IServiceLocator"/>.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void PlatformMonitorPlatformProvidersChanged(object sender, EventArgs e)
        {
            this.RefreshPlatformLoggers();
        }

        private void RefreshPlatformLoggers()
        {
            // Only the first provider is used; with several providers, the others get no logger.
            var providers = this.platformMonitor.PlatformProviders.FirstOrDefault();
            // The old logger is captured first and disposed only after the new one (or null) is
            // published at 436 or 441, so bindings never point at a disposed instance.
            var platformLogger = this.PlatformLogger;
            if (providers != null)
            {
                this.PlatformLogger = new PlatformApiLoggerViewModel(providers, this.fileDialog, this.messageBox);
                this.PlatformLogger.SelectedScriptType = this.SelectedScriptType;
            }
            else
            {
                this.PlatformLogger = null;
            }

            if (platformLogger != null)
            {
                platformLogger.Dispose();
            }
        }

        private void DoOpenScript()
        {
            var opf = new OpenFileDialogParameters
            {
                Title = PlatformApiLoggerToolView.ViewName,
                InitialDirectory = openFileDir,
                MultiSelect = true
            };

            // Retrieve file specifications for this scriptTypeId
            var filterEntry = this.scriptManager.GetScriptFilterEntry(this.SelectedScriptType);
            opf.FilterEntries.Add(filterEntry);

            bool? result = this.fileDialog.ShowOpenFileDialog(opf);

            // Both false and null (dialog dismissed) end here without touching openFileDir.
            if (result != true)
            {
                return;
            }

            // With MultiSelect on, only the first path sets the remembered folder.
            this.openFileDir = Path.GetDirectoryName(opf.FilePaths.First());


            // One transaction object is reused for every file; only FilePath changes per
            // iteration, while ScriptTypeId and Encoding stay fixed.
            var emc = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
            emc.ScriptTypeId = this.SelectedScriptType;
            emc.Encoding = "UTF8";

            var nav = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();

            foreach (var file in opf.FilePaths)
            {
                emc.FilePath = file;
                TransactionManager.ExecuteTransaction(emc);
                // Checked after each file, before its navigation and before the next file is
                // opened.
                emc.TryThrow();

                // Navigation happens only when the open transaction yields a result path.
                if (emc.TryGetResult(out string path))
                {
                    nav.Path = path;
                    TransactionManager.ExecuteTransaction(nav);
                    nav.TryThrow();
                }
            }
        }

        private void DoCreateNew()
        {
            // Matches the controller whose provider is the current logger's provider; with no
            // logger the comparison is against null, so only a controller with a null provider
            // could match.
            var platformController = this.objectStore.RootNode.GetSubNodesOfType<PlatformControllerBoardBase>().FirstOrDefault(p => p.PlatformProvider == this.platformLogger?.PlatformProvider);
            DeviceSequenceTransaction sequence = null;
            if (platformController != null)
            {
                // Searches every device under the controller's parent and stops at the first one
                // that offers a CreateNewScript sequence.
                foreach (var device in platformController.Parent.GetSubNodesOfType<IDevice>())
                {
                    if (device.Sequences.TryGetSequence(DeviceSequenceId.CreateNewScript, out sequence))
                    {
                        break;
                    }
                }
            }

            if (sequence != null)
            {
                // A sequence without a ScriptTypeId property is still executed; the mismatch is
                // only written to the trace output.
                if (!sequence.TryConfigure(nameof(OpenScriptTransaction.ScriptTypeId), this.selectedScriptType))
                {
                    Trace.WriteLine("CreateNewScript - No ScriptTypeId property found for CreateNewScript transaction - Consider implementing base class CreateNewScriptBase");
                }

                TransactionManager.ExecuteTransaction(sequence);
                sequence.TryThrow();
            }
            else
            {
                // Fallback when no device sequence was found: opens a new, unsaved script of the
                // selected type in UTF8, then navigates to the path the open transaction returns.
                var createAndSaveScript = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
                createAndSaveScript.AsNew = true;
                createAndSaveScript.ScriptTypeId = this.SelectedScriptType;
                createAndSaveScript.Encoding = "UTF8";
                TransactionManager.ExecuteTransaction(createAndSaveScript);
                createAndSaveScript.TryThrow();

                var navTransaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                navTransaction.Path = createAndSaveScript.Result;
                TransactionManager.ExecuteTransaction(navTransaction);
                navTransaction.TryThrow();
            }
        }

        private void HandleScriptIdsChanged(object sender, EventArgs e)
        {
            // Only the options list is refreshed; SelectedScriptType keeps its current value even
            // if that id is no longer among the options.
            this.ScriptTypeOptions = this.scriptManager.ListScriptTypeIds().ToList();
        }
    }
}
