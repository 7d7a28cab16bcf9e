/*
 * Drives the script manager view: it lists recently opened scripts, opens new or existing scripts,
 * and starts or stops a recorder for the chosen script type. Opening a script is two transactions
 * in turn: an OpenScriptTransaction, whose result path is then passed to a
 * NavigateToPathTransaction. The commands are all built in the three-argument constructor, and
 * every longer constructor chains into it. The field activeRecorder is the one piece of shared
 * recording state: IsRecording is derived from it, and it enables either RecordCommand or
 * StopRecordCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the script manager tool view: the scripts opened lately (open one, take one off the list,
    /// clear the list), new and opened scripts, and recording a script with the recorder of a script type,
    /// on a board of the system for the device recorders.
    /// </summary>
    public class ScriptManagerToolViewModel : ViewModelBase
    {
        private readonly IFileDialogService fileDialogService;
        private readonly IMessageBoxService messageBox;
        private readonly IScriptManager scriptManager;
        private readonly IEvalSystemManager systemManager;
        /// <summary>
        /// Set only after a recorder has started without an exception, and cleared before it is
        /// stopped.
        /// </summary>
        private IScriptRecorder activeRecorder;
        private string selectedRecordingOption;
        private IDevice selectedPlatform;

        public ScriptManagerToolViewModel(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager)
        {
            // Only scriptManager is checked. A null fileDialogService keeps OpenScriptCommand
            // disabled, and a null messageBox only silences recording errors.
            scriptManager.AssertNotNull(nameof(scriptManager));
            this.fileDialogService = fileDialogService;
            this.messageBox = messageBox;
            this.scriptManager = scriptManager;

            // Enabled only when the command parameter is a script node, so the cast in the action
            // always succeeds.
            RemoveFromListCommand = new Command(this, o => o is IScriptNode, o => this.scriptManager.RemoveFromList((IScriptNode)o));
            ClearAllCommand = new Command(this, o => RecentScripts.Any(), o => this.scriptManager.ClearRecentScripts());
            NewScriptCommand = new Command(this, o => true, o => OpenScript(null));
            OpenScriptCommand = new Command(this, o => this.fileDialogService != null, o => OpenScriptFile());
            // Enabled only while nothing records and a script type is chosen.
            RecordCommand = new Command(this, o => !IsRecording && !string.IsNullOrEmpty(SelectedRecordingOption), o => StartRecording());
            StopRecordCommand = new Command(this, o => IsRecording, o => StopRecording());
            // Picks the first recordable script type, or null when there is none, which keeps
            // RecordCommand disabled.
            SelectedRecordingOption = RecordingOptions.FirstOrDefault();
        }

        public ScriptManagerToolViewModel(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager, ObjectStore objectStore, PlatformMonitor platformMonitor, IEvalSystemManager systemManager)
            : this(fileDialogService, messageBox, scriptManager)
        {
            // Stays null when the three-argument constructor is used, and Platforms is then empty.
            this.systemManager = systemManager;
        }

        public ScriptManagerToolViewModel(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager, ObjectStore objectStore, PlatformMonitor platformMonitor, IEvalSystemManager systemManager, ISessionManager sessionManager)
            : this(fileDialogService, messageBox, scriptManager, objectStore, platformMonitor, systemManager)
        {
        }

        public ScriptManagerToolViewModel(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager, ObjectStore objectStore, PlatformMonitor platformMonitor, IEvalSystemManager systemManager, ISessionManager sessionManager, ICodeGeneratorFactory generatorFactory)
            : this(fileDialogService, messageBox, scriptManager, objectStore, platformMonitor, systemManager, sessionManager)
        {
        }

        public ReadOnlyObservableCollection<IScriptNode> RecentScripts => scriptManager.RecentScripts;

        /// <summary>
        /// Gets the script types that can be recorded.
        /// </summary>
        public IEnumerable<string> RecordingOptions => scriptManager.ListScriptTypeIds().Where(id => scriptManager.GetScriptRecorder(id) != null).ToList();

        /// <summary>
        /// Also sets the script type of a new script created by NewScriptCommand.
        /// </summary>
        public string SelectedRecordingOption
        {
            get => selectedRecordingOption;
            set => SetPropertyValue(ref selectedRecordingOption, value);
        }

        /// <summary>
        /// Gets the boards of the system a device recorder can record on.
        /// </summary>
        public IEnumerable<IDevice> Platforms =>
            systemManager?.System?.Children.SelectMany(s => s.Components.OfType<IDevice>()).ToList() ?? Enumerable.Empty<IDevice>();

        /// <summary>
        /// Used only when the chosen recorder is a device recorder. When it is null, that recorder
        /// starts without a platform.
        /// </summary>
        public IDevice SelectedPlatform
        {
            get => selectedPlatform;
            set => SetPropertyValue(ref selectedPlatform, value);
        }

        public bool IsRecording => activeRecorder != null;

        public ICommand RemoveFromListCommand { get; }

        public ICommand ClearAllCommand { get; }

        public ICommand NewScriptCommand { get; }

        public ICommand OpenScriptCommand { get; }

        public ICommand RecordCommand { get; }

        public ICommand StopRecordCommand { get; }

        /// <summary>
        /// Shows a script of the list in its tab and puts it first in the list.
        /// </summary>
        public void OpenSelectedScript(IScriptNode node)
        {
            // A null node, as from an empty selection, opens nothing.
            if (node == null)
            {
                return;
            }

            // The list is reordered only after navigation, so an exception from TryThrow leaves
            // the list order unchanged.
            var navigate = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
            navigate.Path = node.GetPath();
            TransactionManager.ExecuteTransaction(navigate);
            navigate.TryThrow();
            scriptManager.MoveRecentScriptToTop(node);
        }

        private void OpenScriptFile()
        {
            var parameters = new OpenFileDialogParameters { Title = "Open Script" };
            // The dialog offers the file filters of every script type the manager knows.
            scriptManager.GetAllFilterEntries().ToList().ForEach(parameters.FilterEntries.Add);
            // A cancelled dialog returns false and nothing is opened.
            if (fileDialogService.ShowOpenFileDialog(parameters))
            {
                OpenScript(parameters.FilePath);
            }
        }

        /// <summary>
        /// Opens a script file, or a new empty script, and shows it.
        /// </summary>
        private void OpenScript(string filePath)
        {
            var open = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
            // A null path means a new, empty script. Only then is a type id given, taken from the
            // selected recording option; an opened file gets a null type id.
            open.AsNew = filePath == null;
            open.FilePath = filePath;
            open.ScriptTypeId = filePath == null ? SelectedRecordingOption : null;
            open.Encoding = "UTF8";
            TransactionManager.ExecuteTransaction(open);
            open.TryThrow();

            var navigate = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
            // The opened script's path comes from the open transaction's result, so the new or
            // loaded script is shown in its tab.
            navigate.Path = open.Result;
            TransactionManager.ExecuteTransaction(navigate);
            navigate.TryThrow();
        }

        private void StartRecording()
        {
            var recorder = scriptManager.GetScriptRecorder(SelectedRecordingOption);
            try
            {
                // A device recorder with no platform chosen falls through to the plain
                // StartRecording below.
                if (recorder is IDeviceScriptRecorder deviceRecorder && SelectedPlatform != null)
                {
                    deviceRecorder.StartRecording(SelectedPlatform);
                }
                else
                {
                    recorder.StartRecording();
                }
            }
            catch (Exception ex)
            {
                // The error is reported by its root exception message. activeRecorder is left
                // null, so IsRecording stays false and recording can be tried again.
                messageBox?.ShowMessageBox(new MessageBoxParameters("Recording could not start: " + ex.RootExceptionMessage(), "Script Manager", MessageBoxButton.Ok, MessageBoxImage.Error));
                return;
            }

            // Set only on success, then announced so that bindings to IsRecording update.
            activeRecorder = recorder;
            OnPropertyChanged(nameof(IsRecording));
        }

        private void StopRecording()
        {
            // The field is cleared and announced before the recorder stops, so even if
            // StopRecording throws, the view already leaves the recording state.
            var recorder = activeRecorder;
            activeRecorder = null;
            OnPropertyChanged(nameof(IsRecording));
            recorder.StopRecording();
        }
    }
}
