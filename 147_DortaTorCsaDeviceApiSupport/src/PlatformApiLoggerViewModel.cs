/*
 * Records the calls made through the current platform client and turns that record into C, Python
 * or MATLAB source. The view model follows the provider's platform wrapper. On each change of
 * wrapper it stops logging, drops the old logger and refreshes PlatformId. Starting installs a new
 * Logger on the client, while stopping swaps in an EmptyLogger but keeps the recorded Logger in
 * the logger field for export. Export picks a code generator from the chosen file's extension,
 * writes the module, and opens Python output as a script. The change handler and the command
 * actions share one lock object that guards the platform and logger state.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using DortaTor.EvalClient;
using DortaTor.Peitho;
using DortaTor.Rosetta.Core;
using Rosetta = DortaTor.Rosetta;
using Rosetta_Grafoi = DortaTor.Rosetta.Grafoi;
using Rosetta_NamingConventions = DortaTor.Rosetta.NamingConventions;
using Rosetta_StringDiscriminators = DortaTor.Rosetta.StringDiscriminators;
using System;
using System.IO;
using System.Windows.Input;

namespace DortaTor.Csa.DeviceApiSupport
{
    public sealed class PlatformApiLoggerViewModel : ViewModelBase
    {
        public PlatformApiLoggerViewModel(IPlatformProvider platformProvider, IFileDialogService fileDialog, IMessageBoxService messageBox)
        {
            platformProvider.AssertNotNull("platformProvider", null);
            fileDialog.AssertNotNull("fileDialog", null);
            messageBox.AssertNotNull("messageBox", null);

            this.PlatformProvider = platformProvider;
            this.fileDialog = fileDialog;
            this.messageBox = messageBox;

            // The initial platform is applied before subscribing, so PlatformId matches the
            // provider's current wrapper from construction on. The StopLogging inside SetPlatform
            // does nothing while the wrapper or its client is null.
            this.SetPlatform(this.PlatformProvider.PlatformWrapper);
            this.PlatformProvider.PlatformChanged += this.PlatformProviderPlatformChanged;

            // Unlike the other commands, this one is created eagerly. It chooses between start and
            // stop from IsLogging at execution time. Its can-execute checks only that a wrapper
            // exists, not a client.
            this.ToggleLoggingCommand = new Command(this, o => this.IsPlatformAvailable,
                o => { if (this.IsLogging) this.StopLogging(); else this.StartLogging(); });
        }

        public IPlatformProvider PlatformProvider { get; private set; }
        public string SelectedScriptType
        {
            get { return this.selectedScriptType; }
            set
            {
                if (this.selectedScriptType != value)
                {
                    this.selectedScriptType = value;
                    OnPropertyChanged("SelectedScriptType");
                }
            }
        }
        public string PlatformId
        {
            get { return this.platformId; }
            private set
            {
                this.platformId = value;
                this.OnPropertyChanged("PlatformId");
            }
        }
        public string FilePath
        {
            get { return this.filePath; }
            set
            {
                this.filePath = value;
                this.OnPropertyChanged("FilePath");
            }
        }
        /// <summary>
        /// This is true whenever a wrapper is set, even if its Client is null. All four commands
        /// base their can-execute on this alone.
        /// </summary>
        public bool IsPlatformAvailable { get { return this.platformWrapper != null; } }
        public bool IsLogging
        {
            get { return this.isLogging; }
            private set
            {
                this.isLogging = value;
                this.OnPropertyChanged("IsLogging");
            }
        }

        public ICommand StartLoggingCommand
        {
            get
            {
                // Each command is created on first read and then reused, so every binding sees the
                // same instance.
                if (this.startLoggingCommand == null)
                {
                    this.startLoggingCommand = new Command(this, o => this.IsPlatformAvailable, o => this.StartLogging());
                }
                return this.startLoggingCommand;
            }
        }

        public ICommand StopLoggingCommand
        {
            get
            {
                if (this.stopLoggingCommand == null)
                {
                    this.stopLoggingCommand = new Command(this, o => this.IsPlatformAvailable, o => this.StopLogging());
                }
                return this.stopLoggingCommand;
            }
        }

        public ICommand ToggleLoggingCommand { get; private set; }

        public ICommand ExportCodeCommand
        {
            get
            {
                if (this.exportCodeCommand == null)
                {
                    this.exportCodeCommand = new Command(this, o => this.IsPlatformAvailable, o => this.ExportCode());
                }
                return this.exportCodeCommand;
            }
        }

        /// <summary>
        /// The handler is unsubscribed first, so a late PlatformChanged cannot install a platform
        /// again. SetPlatform(null) then gives the current client an EmptyLogger and clears the
        /// wrapper and the logger.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.PlatformProvider.PlatformChanged -= this.PlatformProviderPlatformChanged;
                this.SetPlatform(null);
            }

            base.Dispose(disposing);
        }

        private void PlatformProviderPlatformChanged(object sender, EventArgs e)
        {
            lock (this.lockObject)
            {
                // Only a different wrapper instance resets state. An event that reports the same
                // object leaves the running logging session alone.
                if (!object.ReferenceEquals(this.platformWrapper, this.PlatformProvider.PlatformWrapper))
                {
                    this.SetPlatform(this.PlatformProvider.PlatformWrapper);
                }
            }
        }

        /// <summary>
        /// This method runs without the lock from the constructor and Dispose, and under the lock
        /// from the change handler. StopLogging takes the same lock again, which works because C#
        /// lock is reentrant on the same thread.
        /// </summary>
        private void SetPlatform(IClientWrapper<BasePlatform> platformWrapper)
        {
            // Logging is stopped on the outgoing client before the wrapper is replaced. That
            // client is left with an EmptyLogger rather than the Logger this view model created.
            this.StopLogging();

            this.platformWrapper = platformWrapper;
            // With the logger cleared, export does nothing until StartLogging runs on the new
            // platform.
            this.logger = null;

            // The property is set, so a PlatformId change notification is raised here.
            this.PlatformId = (this.platformWrapper?.Client != null) ? this.platformWrapper.Client.Identify() : PlatformNotAvailableText;
        }

        private void StartLogging()
        {
            lock (this.lockObject)
            {
                var platform = this.platformWrapper?.Client;
                if (platform != null)
                {
                    // Each start creates a new Logger, so starting again discards the calls
                    // recorded earlier.
                    this.logger = new Logger(null);
                    platform.Logger = this.logger;
                    this.IsLogging = true;
                }
            }
        }

        private void StopLogging()
        {
            lock (this.lockObject)
            {
                var platform = this.platformWrapper?.Client;
                if (platform != null)
                {
                    // The client gets an EmptyLogger rather than null. this.logger still holds the
                    // recorded calls for ExportCode.
                    platform.Logger = new DortaTor.EvalClient.EmptyLogger();
                    this.IsLogging = false;
                }
            }
        }

        private void ExportCode()
        {
            // This stays empty when export is skipped or the dialog is cancelled, and then the
            // script-opening step at the end does not run.
            string extension = string.Empty;

            var param = new SaveFileDialogParameters
            {
                Title = "Platform API Logger",
                OverwritePrompt = true,
                DefaultExtension = "c",
                InitialDirectory = ApplicationDataPathSettings.DefaultScriptsFolder
            };
            param.FilterEntries.Add(FilterEntry.Create("C Code", @"*.c"));
            param.FilterEntries.Add(FilterEntry.Create("Python", @"*.py"));
            param.FilterEntries.Add(FilterEntry.Create("MATLAB", @"*.m"));

            lock (this.lockObject)
            {
                // Export needs a wrapper and a logger from a StartLogging on that wrapper. Without
                // them nothing happens and no message is shown.
                if (this.platformWrapper != null && this.logger != null)
                {
                    IServerSideMethodNameProvider svrMethodNameProvider = new Rosetta_NamingConventions.StripKayRaldarenIdServerSideMethodNameProvider(
                       new Rosetta_NamingConventions.NamespaceEnumerationProvider());
                    IClientSideMethodNameProvider cliMethodNameProvider = new Rosetta_NamingConventions.FlexClientSideMethodNameProvider(svrMethodNameProvider);

                    IStringDiscriminator stringDiscriminator = new Rosetta_StringDiscriminators.LengthBasedStringDiscriminator(256, 256);
                    // If the wrapper has no PlatformProperties, a default with an empty
                    // ServerProperties is passed to the connection-code providers.
                    PlatformProperties properties = this.platformWrapper.PlatformProperties ?? new PlatformProperties { Server = new ServerProperties() };

                    if (this.fileDialog.ShowSaveFileDialog(param))
                    {
                        // The extension is lowercased, so "Trace.PY" yields ".py" and matches the
                        // Python case.
                        extension = Path.GetExtension(param.FilePath)?.ToLowerInvariant();
                        IProceduralGrafeas grafeas;
                        IClientConnectionCodeProvider connCodeProvider;
                        // ".py" and ".m" get a connection-code provider from the server resource
                        // provider. Any other extension, including ".c" or none at all, falls to
                        // the C generator, which takes the server-side name provider instead.
                        switch (extension)
                        {
                            case ".py":
                                connCodeProvider = this.platformWrapper.ServerResourceProvider.CreateClientConnectionCodeProvider(extension, properties);
                                grafeas = new Rosetta_Grafoi.PythonGrafeas
                                {
                                    ClientSideMethodNameProvider = cliMethodNameProvider,
                                    ConnectionCodeProvider = connCodeProvider,
                                    StringDiscriminator = stringDiscriminator,
                                };
                                break;
                            case ".m":
                                connCodeProvider = this.platformWrapper.ServerResourceProvider.CreateClientConnectionCodeProvider(extension, properties);
                                grafeas = new Rosetta_Grafoi.MatlabGrafeas
                                {
                                    ClientSideMethodNameProvider = cliMethodNameProvider,
                                    ConnectionCodeProvider = connCodeProvider,
                                    StringDiscriminator = stringDiscriminator,
                                };
                                break;
                            default:
                                grafeas = new Rosetta_Grafoi.CGrafeas
                                {
                                    ClientSideMethodNameProvider = cliMethodNameProvider,
                                    ServerSideMethodNameProvider = svrMethodNameProvider,
                                };
                                break;
                        }

                        try {
                            // An existing file is deleted first. Only the directory goes to
                            // WriteToFile, and the module is named from the file name without its
                            // extension. For example, "C:\s\trace.py" gives module "trace" in
                            // "C:\s".
                            if (File.Exists(param.FilePath))
                            {
                                File.Delete(param.FilePath);
                            }
                            // Generate and save the file
                            string filename = Path.GetFileNameWithoutExtension(param.FilePath);
                            string directory = Path.GetDirectoryName(param.FilePath);
                            // The task receives the logger's Log as it stands at export time,
                            // including calls recorded while logging is still on.
                            CodeTask task = new CodeTask(filename, this.logger.Log);
                            grafeas.BuildModule(task).WriteToFile(directory);
                        }
                        catch (Exception ex)
                        {
                            // Failures are shown to the user and traced, not rethrown. extension
                            // was set before the try, so a ".py" file is still opened after a
                            // failed write.
                            string msg = $"Error saving generated code to {param.FilePath}: {ex.Message}";
                            MessageBoxParameters parameters = new MessageBoxParameters(
                                $"{msg}\n\nCheck the log for more details or click Report Issue to report.",
                                "Platform API Logger",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            this.messageBox.ShowMessageBox(parameters);
                            TraceLogger.WriteLine("{0}{1}{2}", msg, Environment.NewLine, ex);
                        }
                    }
                }
            }
            // This step runs outside the lock. It opens the saved Python file as a script of the
            // type held in SelectedScriptType.
            if (extension.EqualsIgnoreCase(".py"))
            {
                // Open the script
                var transaction = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
                transaction.ScriptTypeId = this.SelectedScriptType;
                transaction.Encoding = "UTF8";
                var navigateTransaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                transaction.FilePath = param.FilePath;
                TransactionManager.ExecuteTransaction(transaction);
                transaction.TryThrow();
                // When opening the script returns a string, that string is used as the path for
                // the navigate transaction.
                if (transaction.TryGetResult(out string contentResult))
                {
                    navigateTransaction.Path = contentResult;
                    TransactionManager.ExecuteTransaction(navigateTransaction);
                    navigateTransaction.TryThrow();
                }
            }
        }

        /// <summary>
        /// This text is both the initial PlatformId and the value shown whenever the wrapper or its
        /// client is null.
        /// </summary>
        private static readonly string PlatformNotAvailableText = "Platform not available";

        private readonly IFileDialogService fileDialog;
        private readonly IMessageBoxService messageBox;
        private readonly object lockObject = new object();
        private IClientWrapper<BasePlatform> platformWrapper;
        /// <summary>
        /// Holds the Logger from the latest StartLogging. It is kept after StopLogging and cleared
        /// when the platform changes.
        /// </summary>
        private Logger logger = null;
        private string platformId = PlatformNotAvailableText;
        private string filePath = string.Empty;
        private bool isLogging = false;

        private Command startLoggingCommand = null;
        private Command stopLoggingCommand = null;
        private Command exportCodeCommand = null;

        private string selectedScriptType;
}
}
