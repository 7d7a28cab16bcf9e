/*
 * A view model that lets the user choose an image file, record it as an override on an attached
 * controller, read back the image a controller last loaded, and program the chosen image through a
 * protocol handler found on the current context node. Setting Context looks up that handler, and
 * its presence gates the commands through CanLoadImage. SelectedImagePath is mirrored into a
 * configuration dictionary, which LoadImage pushes into the handler before invoking it on a worker
 * thread. Controller lookups go through TryGetControllerInfo, which takes the first attached
 * controller that supports the handler and reports each failure through ProgStatus and
 * ProgrammerStatusMessage.
 */
namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Controls;
    using DortaTor.Csa.Evaluation.UI.Enumerations;

    /// <summary>
    /// Implement this class and provide a protocol handler label
    /// to enable programmer support in the base viewmodel.
    /// </summary>
    public class ProgrammerToolViewModel : ViewModelBase
    {
        #region --- Private members -------------------------------------

        /// <summary>
        /// The supported controllers for which the programmer user control is visible
        /// </summary>
        private static readonly string[] SupportedControllers = { "SDPB", "SDPH1", "ADS7/8/9/10" };
        /// <summary>
        /// Opens the file picker for SelectFilePath; injected so the view model itself never
        /// creates a dialog.
        /// </summary>
        private readonly IFileDialogService fileDialogService;
        /// <summary>
        /// One parameter object is reused for every dialog, so an InitialDirectory set by
        /// SelectFilePath stays for later openings.
        /// </summary>
        private readonly OpenFileDialogParameters openFileParams;
        private readonly string protocolHandlerName;
        private readonly string protocolFilePathConfigName;
        private IObjectNode context;
        /// <summary>
        /// Handler found on the current Context under protocolHandlerName; null when there is no
        /// context or the lookup fails, which disables every command that tests CanLoadImage.
        /// </summary>
        private ProtocolHandler imageLoader;
        private string selectedImagePath;
        private string loadedImagePath;
        private bool isImageLoading;
        private bool isImageOverridden;
        private string programmerStatusMessage;
        /// <summary>
        /// Key and value pairs passed to the handler by TryConfigure before each load; the public
        /// constructor fills it with a ForceReload entry and the selected path under
        /// protocolFilePathConfigName.
        /// </summary>
        private Dictionary<string, Object> protocolConfigurationItems;

        #endregion

        #region --- Constructors ----------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammerToolViewModel"/> class.
        /// </summary>
        /// <param name="fileDialogService">The file dialog service.</param>
        /// <param name="protocolHandlerName">Devices protocol handler name.</param>
        /// <param name="protocolFilePathConfigName">Protocol file path label</param>
        public ProgrammerToolViewModel(IFileDialogService fileDialogService, string protocolHandlerName, string protocolFilePathConfigName)
        {
            // Checked before any field is assigned, so a missing service or an empty name fails at
            // construction rather than at the first command.
            ExceptionHelpers.AssertParameterNotNull(fileDialogService, nameof(fileDialogService));
            ExceptionHelpers.AssertStringNotNullOrEmpty(protocolHandlerName, nameof(protocolHandlerName));
            ExceptionHelpers.AssertStringNotNullOrEmpty(protocolFilePathConfigName, nameof(protocolFilePathConfigName));
            this.fileDialogService = fileDialogService;
            this.protocolHandlerName = protocolHandlerName;
            this.protocolFilePathConfigName = protocolFilePathConfigName;
            protocolConfigurationItems = new Dictionary<string, object>();
            // ForceReload is set to true here and nothing in the class changes it, so every load
            // sends it as true.
            protocolConfigurationItems.Add("ForceReload", true);
            // selectedImagePath is still null at this point, so the path entry holds null until
            // the SelectedImagePath setter replaces it.
            protocolConfigurationItems.Add(this.protocolFilePathConfigName, selectedImagePath);
            openFileParams = new OpenFileDialogParameters()
            {
                Title = "Select File",
                FilterEntries = { FilterEntries.All },
                MultiSelect = false
            };

            // Each Command takes a can-execute predicate and an action; this one, like those for
            // override, check and load, needs a handler on the current Context.
            SelectImageCommand = new Command(
                this,
                o => this.CanLoadImage,
                o => this.SelectFilePath());

            // Override also needs the selected file to exist on disk, since its path is written
            // into the controller info.
            OverrideImageCommand = new Command(
                this,
                o => this.CanLoadImage && File.Exists(this.SelectedImagePath),
                o => this.OverrideImage());

            CheckImageCommand = new Command(
                this,
                o => this.CanLoadImage,
                o => this.CheckLoadedImage());

            // Enabled whenever LoadedImage holds any text, including the "Unknown" placeholder
            // written by CheckLoadedImage.
            CopyImagePathCommand = new Command(
                this,
                o => !string.IsNullOrEmpty(this.LoadedImage),
                o => this.CopyImagePathToClipboard());

            // Blocked while IsImageLoading is true, so a second programming run cannot start while
            // one is in progress.
            LoadImageCommand = new Command(
                this,
                o => this.CanLoadImage && File.Exists(this.SelectedImagePath) && !this.IsImageLoading,
                o => this.LoadImage());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammerToolViewModel"/> class.
        /// </summary>
        internal ProgrammerToolViewModel()
        {
        }

        #endregion

        #region --- Public members ----------------------------------------

        /// <summary>
        /// Gets the list of supported controllers.
        /// </summary>
        public virtual string ValidControllers => string.Join(", ", SupportedControllers);

        /// <summary>
        /// Gets or sets the active visualization node.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                return this.context;
            }

            set
            {
                // IObjectNode is an interface, so this compares references; assigning the same
                // node again skips the handler lookup and the notification.
                if (this.context == value)
                {
                    return;
                }

                this.context = value;
                // Cleared first so that a null context or a failed lookup leaves no handler from
                // the previous node behind.
                this.imageLoader = null;
                this.context?.TryLookupHandler(this.protocolHandlerName, out this.imageLoader);
                this.OnPropertyChanged("Context");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can load image.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can load image; otherwise, <c>false</c>.
        /// </value>
        public bool CanLoadImage => this.imageLoader != null;

        /// <summary>
        /// Gets or sets the selected image path.
        /// </summary>
        public string SelectedImagePath
        {
            get
            {
                return this.selectedImagePath;
            }

            set
            {
                if (this.selectedImagePath == value) return;
                this.selectedImagePath = value;
                // Keeps the dictionary entry in step with the selection, so the next LoadImage
                // configures the handler with this path.
                this.protocolConfigurationItems[protocolFilePathConfigName] = this.selectedImagePath;
                this.OnPropertyChanged("SelectedImagePath");
                // The name and existence properties are computed from the path, so their changes
                // are raised here as well.
                this.OnPropertyChanged("SelectedImageName");
                this.OnPropertyChanged("SelectedImageExists");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProgrammerToolViewModel"/>
        /// is overriden to continue loaded image.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is image overridden; otherwise, <c>false</c>.
        /// </value>
        public bool IsImageOverridden
        {
            get
            {
                return this.isImageOverridden;
            }

            set
            {
                if (this.isImageOverridden == value) return;
                this.isImageOverridden = value;
                this.OnPropertyChanged("IsImageOverridden");
            }
        }
        /// <summary>
        /// Gets a value indicating whether <see cref="SelectedImagePath"/> exists.
        /// </summary>
        public bool SelectedImageExists => File.Exists(this.selectedImagePath);

        /// <summary>
        /// Gets the selected image filename.
        /// </summary>
        public string SelectedImageName => Path.GetFileNameWithoutExtension(this.selectedImagePath);

        /// <summary>
        /// Gets the controller loaded image filename.
        /// </summary>
        public string LoadedImage
        {
            get
            {
                return this.loadedImagePath;
            }

            private set
            {
                if (this.loadedImagePath == value) return;
                this.loadedImagePath = value;
                this.OnPropertyChanged("LoadedImage");
                // CheckLoadedImage assigns LoadedImageVersion before LoadedImage, so the version
                // event raised here reads the new version.
                this.OnPropertyChanged("LoadedImageName");
                this.OnPropertyChanged("LoadedImageVersion");
            }
        }

        /// <summary>
        /// Gets the controller loaded image filename.
        /// </summary>
        public string LoadedImageName => Path.GetFileNameWithoutExtension(this.LoadedImage);

        /// <summary>
        /// Gets the controller loaded image version.
        /// </summary>
        public string LoadedImageVersion { get; private set; }

        /// <summary>
        /// True for the duration of LoadImage; it disables LoadImageCommand.
        /// </summary>
        public bool IsImageLoading
        {
            get
            {
                return this.isImageLoading;
            }
            set
            {
                if (this.isImageLoading == value) return;
                this.isImageLoading = value;
                this.OnPropertyChanged("IsImageLoading");
            }
        }

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        public string ProgrammerStatusMessage
        {
            get
            {
                return this.programmerStatusMessage;
            }
            set
            {
                if (this.programmerStatusMessage == value) return;
                this.programmerStatusMessage = value;
                this.OnPropertyChanged("ProgrammerStatusMessage");
                // ProgStatus raises no event of its own, so views learn of its change from this
                // notification, and they see the new status only if ProgStatus was assigned before
                // the message.
                this.OnPropertyChanged("ProgStatus");
            }
        }
        /// <summary>
        /// Gets the progarmmer status.
        /// </summary>
        public ProgrammerStatus ProgStatus
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the select image command.
        /// </summary>
        public Command SelectImageCommand { get; }

        /// <summary>
        /// Gets the override image command.
        /// </summary>
        public Command OverrideImageCommand { get; }

        /// <summary>
        /// Gets the check image command.
        /// </summary>
        public Command CheckImageCommand { get; }

        /// <summary>
        /// Gets the copy image path command.
        /// </summary>
        public Command CopyImagePathCommand { get; }

        /// <summary>
        /// Gets the load image command.
        /// </summary>
        public Command LoadImageCommand { get; }

        /// <summary>
        /// Gets the protocol configuration items.
        /// </summary>
        protected Dictionary<string, object> ProtocolConfigurationItems => this.protocolConfigurationItems;

        #endregion

        #region --- Private methods ----------------------------------------

        /// <summary>
        /// Selects the image path.
        /// </summary>
        private void SelectFilePath()
        {
            // Refreshes LoadedImage so its folder can seed the dialog; with the "Unknown"
            // placeholder File.Exists is false and the previous directory is kept.
            this.CheckLoadedImage();
            if (File.Exists(this.LoadedImage))
            {
                this.openFileParams.InitialDirectory = Path.GetDirectoryName(this.LoadedImage);
            }

            // The selection changes only when the dialog is confirmed and the picked file exists;
            // cancelling leaves SelectedImagePath as it was.
            if (this.fileDialogService.ShowOpenFileDialog(this.openFileParams)
                && File.Exists(this.openFileParams.FilePath))
            {
                this.SelectedImagePath = this.openFileParams.FilePath;
                // Applies the new path to the controller at once, using the current state of
                // IsImageOverridden.
                this.OverrideImage();
            }
        }

        /// <summary>
        /// Overrides the image.
        /// </summary>
        private void OverrideImage()
        {
            // On failure the more specific message set by TryGetControllerInfo is replaced by this
            // general one.
            if(!TryGetControllerInfo(protocolHandlerName, out IModifiableControllerInfo info))
            {
                this.ProgrammerStatusMessage = "Controller does not support this feature";
                this.ProgStatus = ProgrammerStatus.Error;
                return;
            }
            // The entry is keyed by handler name, so only this handler's override changes; an
            // empty string is written when the override flag is off.
            info.ModifiableOverridenImageFilePath[protocolHandlerName] = this.IsImageOverridden ? this.SelectedImagePath : string.Empty;
        }

        /// <summary>
        /// Checks the loaded image.
        /// </summary>
        private void CheckLoadedImage()
        {
            if (!TryGetControllerInfo(protocolHandlerName, out IControllerInfo info))
            {
                this.ProgrammerStatusMessage = "Controller does not support this feature";
                this.ProgStatus = ProgrammerStatus.Error;
                return;
            }
            string image;
            string version;
            // A handler with no recorded version or path shows "Unknown" instead of keeping values
            // from an earlier controller.
            this.LoadedImageVersion = info.LastLoadedImageVersion.TryGetValue(protocolHandlerName, out version) ? version : "Unknown";
            this.LoadedImage = info.LastLoadedImageFilePath.TryGetValue(protocolHandlerName, out image) ? image : "Unknown";
        }

        /// <summary>
        /// Copies the image path to clipboard.
        /// </summary>
        private void CopyImagePathToClipboard()
        {
            if (!string.IsNullOrEmpty(this.LoadedImage))
            {
                // WinForms Clipboard.SetText throws on a null or empty string, which the guard
                // above avoids.
                Clipboard.SetText(this.LoadedImage);
            }
        }

        /// <summary>
        /// Loads the image.
        /// </summary>
        private async Task LoadImage()
        {
            // Set before any await so that LoadImageCommand is disabled while the run is in
            // progress.
            IsImageLoading = true;
            ProgStatus = ProgrammerStatus.Working;
            ProgrammerStatusMessage = "Programming in progress, please wait...";
            bool result;

            // Configuration is pushed on the calling thread before the invoke; the return value of
            // TryConfigure is ignored, so a rejected key does not stop the load.
            foreach (KeyValuePair<string, Object> pair in protocolConfigurationItems)
            {
                imageLoader.TryConfigure(pair.Key, pair.Value);
            }

            try
            {
                // TryInvoke runs on a thread-pool thread, and ConfigureAwait(true) resumes on the
                // captured context so the status setters and their notifications run there.
                result = await Task.Run(() => this.imageLoader.TryInvoke()).ConfigureAwait(true);
            }
            catch (Exception)
            {
                // An exception from the handler is handled as a plain failure; the error text then
                // comes from ErrorCause, and if that is null the message is only its prefix.
                result = false;
            }

            if (result)
            {
                ProgStatus = ProgrammerStatus.Success;
                this.ProgrammerStatusMessage = "Image was programmed successfully";
            }
            else
            {
                ProgStatus = ProgrammerStatus.Error;
                this.ProgrammerStatusMessage = "Image programmation returned an error. " + Environment.NewLine + " "
                    + this.imageLoader.ErrorCause?.Message;
            }
            // Reached after both success and failure, which enables LoadImageCommand again.
            IsImageLoading = false;
        }
        /// <summary>
        /// Finds the first attached controller that supports the handler and asks it for interface
        /// T; the class constraint allows info to start as null. Each failure before the interface
        /// request sets an error status and message and returns false.
        /// </summary>
        private bool TryGetControllerInfo<T>(string handlerName, out T info) where T : class
        {
            info = null;
            if (context == null)
            {
                ProgStatus = ProgrammerStatus.Error;
                ProgrammerStatusMessage = "No supported device selected";
                return false;
            }

            // Passes null to ResolveControllers and gets each controller paired with its
            // connector, which the support check below needs.
            IEnumerable <KeyValuePair<IController, IEvalConnector>> Controllers = context.ResolveControllers(null);

            if (!Controllers.Any())
            {
                ProgStatus = ProgrammerStatus.Error;
                ProgrammerStatusMessage = "No controllers found in the system";
                return false;
            }

            // Filters by handler support first, then takes the first attached one; for example,
            // with a supported but detached controller listed before a supported attached one, the
            // second is chosen.
            IController controller = Controllers.Where(kv => kv.Key.ProtocolHandlerManager.IsHandlerSupported(handlerName, kv.Value))
                                              .Select(kv => kv.Key)
                                              .FirstOrDefault(c => c.AttachmentState == Hardware.Enumerations.ControllerAttachmentState.Attached);

            if (controller == null)
            {
                ProgStatus = ProgrammerStatus.Error;
                ProgrammerStatusMessage = "No connected controllers found in the system";
                return false;
            }

            // The controller is locked, with an argument of 500, only around the interface request
            // and unlocked straight after.
            controller.Lock(500);
            bool found = controller.TryGetInterface(out info);
            controller.Unlock();
            // False here means the controller lacks interface T; no message is set for that case,
            // so the caller writes its own.
            return found;
        }
        #endregion
    }
}
