/*
 * Lets the user write a dump of the loaded evaluation system to a file picked in a save dialog.
 * The command is enabled only while the system manager reports a system. It listens to the
 * manager's SystemChanged event so bound controls query CanExecute again. Execute shows the
 * dialog, hands the chosen path to the dump transaction, runs the transaction's command and shows
 * any error in a message box, with the outcome left in Abort for callers. Dispose must run to
 * detach the event handler.
 */
using System.Diagnostics.Contracts;
using System.IO;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.Validation;


namespace DortaTor.Csa.App.UI.Commands
{
    public class CreateEvalSystemDumpCommand : CommandBase, IAbortCommand
    {
        #region Public constructors
        public CreateEvalSystemDumpCommand(IEvalSystemManager systemManager, CreateEvalSystemDumpTransaction createEvalSystemDumpTransaction,
                                           IFileDialogService dialogService, IMessageBoxService messageBoxService)
        {
            systemManager.AssertNotNull(nameof(systemManager));
            createEvalSystemDumpTransaction.AssertNotNull(nameof(createEvalSystemDumpTransaction));
            dialogService.AssertNotNull(nameof(dialogService));
            messageBoxService.AssertNotNull(nameof(messageBoxService));

            this.systemManager = systemManager;
            this.createEvalSystemDumpTransaction = createEvalSystemDumpTransaction;
            this.dialogService = dialogService;
            this.messageBoxService = messageBoxService;
            // The handler is removed again in Dispose; until then the manager holds a reference to
            // this command and keeps raising CanExecuteChanged on it.
            this.systemManager.SystemChanged += SystemChanged;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Set by every Execute: true when the command could not run or the dump failed, false when
        /// the dump succeeded or the user cancelled the dialog.
        /// </summary>
        public bool Abort { get; set; }
        #endregion

        #region Public methods
        public override bool CanExecute(object parameter)
        {
            bool bCanExecute = false;

            // systemManager is null after Dispose, so a disposed command reports false.
            if (systemManager != null && createEvalSystemDumpTransaction != null)
            {
                bCanExecute = systemManager.HasSystem;
            }

            return bCanExecute;
        }

        public override void Execute(object parameter)
        {
            // The || short-circuits: when CanExecute is false the dialog is never shown and Abort
            // is set straight to true.
            Abort = !CanExecute(parameter) || !HandleTransaction();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                systemManager.SystemChanged -= SystemChanged;
                systemManager = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private methods
        private static SaveFileDialogParameters InitializeDialogParameters()
        {
            return new SaveFileDialogParameters
            {
                FilterEntries = { FilterEntries.Text, FilterEntries.All },
                InitialDirectory = ApplicationDataPathSettings.DefaultExportDataFolder,
                Title = "Create Dump"
            };
        }

        private bool HandleTransaction()
        {
            if (dialogService.ShowSaveFileDialog(dialogParameters))
            {
                string fileName = dialogParameters.FilePath;

                // Stored on the static parameters that every instance shares, so the next dump
                // dialog opens in the folder used last.
                dialogParameters.InitialDirectory = Path.GetDirectoryName(fileName);

                // FilePath is assigned before Command.Execute so the run uses the path just
                // chosen.
                createEvalSystemDumpTransaction.FilePath = fileName;
                createEvalSystemDumpTransaction.Command.Execute(null);

                if (createEvalSystemDumpTransaction.HasException)
                {
                    var parameters = new MessageBoxParameters(createEvalSystemDumpTransaction.ErrorCause.Message, "Save Session Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                    messageBoxService.ShowMessageBox(parameters);
                    return false;
                }
            }

            // Reached both after a successful dump and when the user cancels the dialog, so
            // cancelling does not set Abort.
            return true;
        }

        private void SystemChanged(object sender, System.EventArgs e)
        {
            OnCanExecuteChanged();
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Created once and shared by every instance, so the filters, the title and the remembered
        /// folder persist across commands.
        /// </summary>
        private static SaveFileDialogParameters dialogParameters = InitializeDialogParameters();

        private readonly IFileDialogService dialogService;

        private readonly IMessageBoxService messageBoxService;

        private CreateEvalSystemDumpTransaction createEvalSystemDumpTransaction;

        private IEvalSystemManager systemManager;
        #endregion
    }
}
