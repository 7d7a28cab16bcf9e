using DortaTor.Csa.Dialogs;
using DortaTor.Csa.DeviceApiSupport.ViewModels;
using DortaTor.Csa.DeviceApiSupport.Views;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Scripting;
using DortaTor.EvalClient;
using DortaTor.Peitho;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// Represents an implementation of <see cref="IDeviceScriptRecorder"/> that enables python code recording.
    /// When recording is on, every Device Api function used is recorded into python code as well. 
    /// When recording is off, every Device Api function used is not recorded into python code.
    /// </summary>
    public class DeviceApiScriptRecorder : ScriptRecorderBase, IDeviceScriptRecorder
    {
        private readonly IFileDialogService fileDialog;
        private readonly IMessageBoxService messageBox;
        /// <summary>
        /// Replaced on each UpdatePlatforms call, so recording follows whichever platform provider
        /// is current when StartRecording runs.
        /// </summary>
        private PlatformMonitor platformMonitor;
        private PlatformControllerBoardBase platformBoard;
        private IGenericFactory factory;
        private IClientWrapper<BasePlatform> platformWrapper;
        private Logger logger;
        private List<string> selectedLanguages;

        /// <summary>
        /// Guards the platform, wrapper and logger fields so starting, stopping and refreshing
        /// never interleave on them.
        /// </summary>
        private readonly object lockObject = new object();

        private const string PlatformNotAvailableText = "Platform not available";
        /// <summary>
        /// Holds this text until UpdatePlatforms finds a platform wrapper with a connected client, then the platform's
        /// Identify() result.
        /// </summary>
        private string platformId = PlatformNotAvailableText;
        private List<string> generateLanguages = new List<string>() { "C Code", "MATLAB", "Python" };

        /// <summary>
        /// Initializes a new instance of <see cref="DeviceApiScriptRecorder"/> with the <see cref="PlatformMonitor"/>, <see cref="IFileDialogService"/> and <see cref="IMessageBoxService"/> provided.
        /// </summary>
        /// <param name="platformMonitor">The platform monitor. Cannot be a null reference.</param>
        /// <param name="fileDialog">The file dialog. Cannot be a null reference.</param>
        /// <param name="messageBox">The message box. Cannot be a null reference.</param>
        public DeviceApiScriptRecorder(PlatformMonitor platformMonitor, IFileDialogService fileDialog, IMessageBoxService messageBox, IGenericFactory factory)
        {
            platformMonitor.AssertNotNull(nameof(platformMonitor));
            fileDialog.AssertNotNull(nameof(fileDialog));
            messageBox.AssertNotNull(nameof(messageBox));

            this.platformMonitor = platformMonitor;
            this.fileDialog = fileDialog;
            this.messageBox = messageBox;
            this.factory = factory;

            this.ScriptTypeId = "Python3";
            this.ScriptLanguage = "Python";
            this.FileFilter = FilterEntry.Create("Python", "*.py");
            UpdatePlatforms();
        }

        /// <inheritdoc />
        public IPlatformProvider PlatformProvider { get; private set; }

        /// <inheritdoc />
        public override bool IsRecording { get; set; }

        /// <summary>
        /// Places the recorder in the recording state.
        /// While recording, python code for every function called to the Device API will be recorded into python code.
        /// </summary>
        public override void StartRecording()
        {
            lock (lockObject)
            {
                // Refreshes the provider first; if recording is already on, this stops the
                // previous session, which also shows its export dialog.
                UpdatePlatforms();
                if (this.platformWrapper?.Client is BasePlatform platform)
                {
                    // Each session gets a fresh logger, so the export dialog only ever sees calls
                    // made since this start.
                    this.logger = new Logger(null);
                    platform.Logger = logger;
                    this.IsRecording = true;
                }
                else
                {
                    // Recording needs a connected platform client to attach the logger to; with
                    // none, callers get this exception and IsRecording stays unchanged.
                    throw new NullReferenceException("Platform Logger not available");
                }
            }
        }

        /// <summary>
        /// Places the recorder in the recording state.
        /// While recording, python code for every function called to the Device API will be recorded into python code.
        /// </summary>
        public void StartRecording(IDevice device)
        {
            // A controller board chosen here takes priority over the monitor's first provider when
            // UpdatePlatforms picks the platform.
            if (device is PlatformControllerBoardBase PlatformboardToEdit)
            {
                if (this.IsRecording)
                {
                    StopRecording();
                }

                this.platformBoard = PlatformboardToEdit;
            }

            StartRecording();
        }

        /// <summary>
        /// Brings the recorder out of the recording state.
        /// Python code is no longer recorded.
        /// </summary>
        public override void StopRecording()
        {
            lock (lockObject)
            {
                // set the platform logger to an empty logger
                if (this.platformWrapper?.Client is BasePlatform platform)
                {
                    // Swapping in an EmptyLogger stops further calls being captured while leaving
                    // the platform with a non-null logger.
                    platform.Logger = new DortaTor.EvalClient.EmptyLogger();
                }

                this.IsRecording = false;
                // The export dialog reads this.logger, so it must be shown before anything clears
                // the logger, and it blocks until the user closes it.
                ShowPopUpMessage();

                // Clearing the board means the next parameterless StartRecording falls back to the
                // monitor's first provider.
                platformBoard = null;
            }
        }

        private void UpdatePlatforms()
        {
            // Runs outside the lock because StopRecording takes the same lock itself; doing it
            // first also lets the old session be exported before its logger is cleared.
            if (this.IsRecording)
            {
                StopRecording();
            }

            lock (lockObject)
            {
                // Board provider first, otherwise the first provider the monitor reports; null if
                // neither exists.
                this.PlatformProvider = this.platformBoard?.PlatformProvider ?? this.platformMonitor?.PlatformProviders?.FirstOrDefault();
                this.platformWrapper = this.PlatformProvider?.PlatformWrapper;
                this.logger = null;
            }
            // Read after the lock is released, so this can race with a concurrent refresh.
            this.platformId = this.platformWrapper?.Client != null ? this.platformWrapper.Client.Identify() : PlatformNotAvailableText;
        }

        private void ShowPopUpMessage()
        {
            var deviceApiExportView = new DeviceApiExportView(new DeviceApiExportViewModel(this.generateLanguages, this.messageBox, this.platformWrapper, this.logger));
            deviceApiExportView.ShowDialog();
        }
    }
}
