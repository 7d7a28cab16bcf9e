using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Rad.Controls.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// Represents the view model associated with the add comparison data wizard.
    /// </summary>
    public class AddDataWizardViewModel : ViewModelBase
    {
        private readonly ComparisonManager comparisonManager;
        private readonly IFileDialogService fileDialog;
        private readonly IMessageBoxService messageBox;
        private readonly BackgroundWorker backgroundWorker;
        private string openFileDir = ApplicationDataPathSettings.DefaultExportDataFolder;
        private bool isComplex;
        private bool isCollapsed;
        private bool hasGenericAddError;
        private bool hasAceAddError;
        private IEnumerable<string> aceFilePath = new List<string>();
        private string genericDataSetName = string.Empty;
        private string aceDataSetName = string.Empty;
        private string genericFilePath = string.Empty;
        private string secondFilePath = string.Empty;
        private string genericErrorText;
        private string aceErrorText;
        private bool isBusyFlashing;
        private string selectedComplexOption;
        private int uploadCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddDataWizardViewModel" /> class.
        /// </summary>
        /// <param name="fileDialog">The file dialog.</param>
        /// <param name="comparisonManager">The comparison manager.</param>
        /// <param name="comparisonGraphs">The comparison graphs.</param>
        /// <param name="messageBox">The message box.</param>
        public AddDataWizardViewModel(IFileDialogService fileDialog, ComparisonManager comparisonManager, IEnumerable<ComparisonGraphViewModel> comparisonGraphs, IMessageBoxService messageBox)
        {
            this.fileDialog = fileDialog;
            this.comparisonManager = comparisonManager;
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += OnBackgroundWorkerDoWork;
            backgroundWorker.RunWorkerCompleted += OnBackgroundWorkerRunWorkerCompleted;
            // The command parameter becomes the worker argument, so it must be "AddAceData" or
            // "AddGenericData" for RunImport to act; running it again while an import is in
            // progress makes RunWorkerAsync throw.
            AddDataCommand = new Command(this, o => true, backgroundWorker.RunWorkerAsync);
            ClearDataCommand = new Command(this, o => true, o =>
            {
                ClearData();
            });
            ViewErrorCommand = new Command(this, o => true, ShowError);
            IsCollapsed = false;
            BrowseCommand = new Command(this, o => true, Browse);
            // The default sample rate is 100,000,000, so 100 MHz if the value is taken in hertz.
            SampleFrequency = 100000000m;
            ComplexOptions = new List<string>() { "Interleaved", "Tab Separated", "File Separated" };
            SelectedComplexOption = ComplexOptions.FirstOrDefault();
            hasAceAddError = false;
            hasGenericAddError = false;
            genericErrorText = string.Empty;
            aceErrorText = string.Empty;
            this.messageBox = messageBox;
        }

        /// <summary>
        /// Gets or sets the generic file path.
        /// </summary>
        public string GenericFilePath
        {
            get { return genericFilePath; }
            set { this.SetPropertyValue(ref genericFilePath, value, "GenericFilePath"); }
        }

        /// <summary>
        /// Gets or sets the second file path.
        /// </summary>
        public string SecondFilePath
        {
            get { return secondFilePath; }
            set { this.SetPropertyValue(ref secondFilePath, value, "SecondFilePath"); }
        }

        /// <summary>
        /// Gets or sets the name of the data set.
        /// </summary>
        public string GenericDataSetName
        {
            get { return genericDataSetName; }
            set { this.SetPropertyValue(ref genericDataSetName, value, "GenericDataSetName"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has add dialog error.
        /// </summary>
        public bool HasGenericAddError
        {
            get { return hasGenericAddError; }
            set { this.SetPropertyValue(ref hasGenericAddError, value, "HasGenericAddError"); }
        }

        /// <summary>
        /// Gets or sets the text shown when displaying add error.
        /// </summary>
        public string GenericErrorText
        {
            get { return genericErrorText; }
            set { this.SetPropertyValue(ref genericErrorText, value, "GenericErrorText"); }
        }

        /// <summary>
        /// Gets or sets the sample frequency for generic data.
        /// </summary>
        public decimal SampleFrequency { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the generic data is stored as comlpex.
        /// </summary>
        public bool IsComplex
        {
            get { return isComplex; }
            set
            {
                if (this.SetPropertyValue(ref isComplex, value, "IsComplex"))
                {
                    OnPropertyChanged("EnableSecondFilePath");
                }
            }
        }

        /// <summary>
        /// Gets the complex options.
        /// </summary>
        public IEnumerable<string> ComplexOptions { get; }

        /// <summary>
        /// Gets or sets the selected complex option.
        /// </summary>
        public string SelectedComplexOption
        {
            get { return selectedComplexOption; }
            set
            {
                if (this.SetPropertyValue(ref selectedComplexOption, value, "SelectedComplexOption"))
                {
                    OnPropertyChanged("EnableSecondFilePath");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable second file path].
        /// </summary>
        public bool EnableSecondFilePath
        {
            // This relies on SelectedComplexOption never being null; the constructor sets it to
            // the first option for this reason.
            get { return selectedComplexOption.EqualsOrdinal("File Separated", true) && IsComplex; }
        }

        /// <summary>
        /// Gets or sets the ace file path.
        /// </summary>
        public IEnumerable<string> AceFilePaths
        { 
            get { return aceFilePath; }
            set 
            {
                if (this.SetPropertyValue(ref aceFilePath, value, "AceFilePaths"))
                {
                    // A single file may take a user-supplied data set name, but with two or more
                    // files each one is imported under an empty name instead.
                    EnableDataSetNameOverride = AceFilePaths.Count() < 2;
                    OnPropertyChanged("EnableDataSetNameOverride");
                    OnPropertyChanged("AceDisplayFilePaths");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ace display file path.
        /// </summary>
        public string AceDisplayFilePaths
        {
            get { return string.Join(", ", AceFilePaths); }
            set
            {
                // Entries are trimmed before they are tested with File.Exists, so the space after
                // each comma does not cause a path to be dropped.
                List<string> filePathList = value.Split(',').ToList();
                AceFilePaths = filePathList.Select(p => p.Trim()).Where(p => !string.IsNullOrEmpty(p) && File.Exists(p)).ToList();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dataset name field is enabled.
        /// </summary>
        public bool EnableDataSetNameOverride { get; set; } = true;

        /// <summary>
        /// Gets or sets the name of the data set.
        /// </summary>
        public string AceDataSetName
        {
            get { return aceDataSetName; }
            set { this.SetPropertyValue(ref aceDataSetName, value, "AceDataSetName"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has add dialog error.
        /// </summary>
        public bool HasAceAddError
        {
            get { return hasAceAddError; }
            set { this.SetPropertyValue(ref hasAceAddError, value, "HasAceAddError"); }
        }

        /// <summary>
        /// Gets or sets the text shown when displaying add error.
        /// </summary>
        public string AceErrorText
        {
            get { return aceErrorText; }
            set { this.SetPropertyValue(ref aceErrorText, value, "AceErrorText"); }
        }

        /// <summary>
        /// Gets the add data command.
        /// </summary>
        /// <value>
        /// The add data command.
        /// </value>
        public Command AddDataCommand { get; }

        /// <summary>
        /// Gets the view error command.
        /// </summary>
        /// <value>
        /// The view error command.
        /// </value>
        public Command ViewErrorCommand { get; }

        /// <summary>
        /// Gets the clear data command.
        /// </summary>
        public Command ClearDataCommand { get; }

        /// <summary>
        /// Gets the browse for folder location command.
        /// </summary>
        /// <value>
        /// The browse command.
        /// </value>
        public Command BrowseCommand { get; }

        /// <summary>
        /// Gets or sets a value reflecting if the pane is collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set { this.SetPropertyValue(ref isCollapsed, value, "IsCollapsed"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy flashing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is busy flashing; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusyFlashing
        {
            get { return isBusyFlashing; }
            set { this.SetPropertyValue(ref isBusyFlashing, value, "IsBusyFlashing"); }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Threading.DispatcherObject" /> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true" /> to release both managed and unmanaged resources; 
        /// <see langword="false" /> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearData();
                // The base class is disposed before the worker events are detached, and the clear
                // transaction runs first of all.
                base.Dispose(true);
                backgroundWorker.DoWork -= OnBackgroundWorkerDoWork;
                backgroundWorker.RunWorkerCompleted -= OnBackgroundWorkerRunWorkerCompleted;
            }
        }

        private void ShowError(object o)
        {
            BalloonPopup popup = o as BalloonPopup;
            if (popup != null)
            {
                popup.IsOpen = true;
            }
        }

        private void RunImport(object o)
        {
            string arg = o as string;
            if (arg != null)
            {
                // The ACE inputs are cleared even when the import fails, so the user has to select
                // the files again before retrying.
                if (arg.EqualsOrdinal("AddAceData"))
                {                    
                    TryImportAceData();
                    AceFilePaths = new List<string>();
                    AceDataSetName = string.Empty;
                }
                else if (arg.EqualsOrdinal("AddGenericData"))
                {
                    TryImportGenericData();
                    GenericFilePath = string.Empty;
                    SecondFilePath = string.Empty;
                    GenericDataSetName = string.Empty;
                }
            }
        }

        private void Browse(object o)
        {
            // This throws if the command parameter is null; the view is expected to always pass a
            // string.
            string parameter = o.ToString();
            OpenFileDialogParameters arguments = new OpenFileDialogParameters
            {
                Title = "Import Data",
                InitialDirectory = openFileDir,
                MultiSelect = false
            };

            arguments.FilterEntries.Add(FilterEntry.Create("CSV", "*.csv"));

            // Any parameter containing "GenericData" (including "GenericDataSecondFilePath")
            // limits the dialog to a single CSV or TXT file; everything else allows several CSV,
            // sample or XML files.
            if (!parameter.Contains("GenericData", true))
            {
                arguments.MultiSelect = true;
                arguments.FilterEntries.Add(FilterEntry.Create("ACE ACESAMPLES", "*.acesamples"));
                arguments.FilterEntries.Add(FilterEntry.Create("ACE XML", "*.xml"));
            }
            else
            {
                arguments.FilterEntries.Add(FilterEntry.Create("TEXT", "*.txt"));
            }

            arguments.FilterEntries.Add(FilterEntries.All);

            if (!fileDialog.ShowOpenFileDialog(arguments))
            {
                return;
            }

            // The folder is remembered only after the dialog is confirmed, so the next browse
            // opens where the last file was picked.
            openFileDir = Path.GetDirectoryName(arguments.FilePath);

            if (parameter.EqualsOrdinal("GenericData", true))
            {
                GenericFilePath = arguments.FilePath;
            }
            else if (parameter.EqualsOrdinal("GenericDataSecondFilePath", true))
            {
                SecondFilePath = arguments.FilePath;
            }
            else
            {
                // Every other parameter is treated as an ACE selection.
                AceFilePaths = arguments.FilePaths;
            }
        }

        private bool TryImportAceData()
        {
            // The count is reset here and increased for each file that imports, so it counts
            // successes only. The completion handler reads it and then sets it back to zero.
            uploadCount = 0;
            if (!AceFilePaths.Any())
            {
                AceErrorText = "Enter a valid file path.";
                HasAceAddError = true;
                return false;
            }

            AceErrorText = string.Empty;
            HasAceAddError = false;

            // A single transaction object is reused for every file; its properties are overwritten
            // on each pass through the loop.
            var transaction = TransactionManager.TransactionBroker.Create<Transaction>("Support.Transactions.ImportSampleDataToComparison");
            foreach(var filePath in AceFilePaths)
            {
                // The format is "path, name, true", with an empty name once there are two or more
                // files.
                transaction.SetScriptableProperties($"{filePath}, {(AceFilePaths.Count() < 2? AceDataSetName : string.Empty)}, true");
                TransactionManager.ExecuteTransaction(transaction);

                if (transaction.HasException)
                {
                    // Only the error from the last failing file is kept; earlier messages are
                    // overwritten, but HasAceAddError stays true.
                    AceErrorText = transaction.ErrorCause.RootExceptionMessage();
                    HasAceAddError = true;
                }
                else
                {
                    uploadCount++;
                }
            }
            return !HasAceAddError;
        }

        private bool TryImportGenericData()
        {
            if (string.IsNullOrWhiteSpace(GenericFilePath) || !File.Exists(GenericFilePath))
            {
                GenericErrorText = "Enter a valid file path.";
                HasGenericAddError = true;
                return false;
            }

            return GenericFileImport();
        }

        private void ClearData()
        {
            var transaction = TransactionManager.TransactionBroker.Create<Transaction>("Support.Transactions.ClearDataSetComparison");
            TransactionManager.ExecuteTransaction(transaction);
        }

        private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsBusyFlashing = false;
            // This runs on the UI thread, so the message box and the data-changed event are raised
            // there and not on the worker.
            if (e.Error == null && e.Result is MessageBoxParameters result)
            {
                messageBox.ShowMessageBox(result);
            }
            comparisonManager.RaiseDataChangedEvent(ComparisonEventType.Add, uploadCount);
            uploadCount = 0;
        }

        private void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // This is set from the worker thread, so the property-changed notification is raised
            // off the UI thread.
            IsBusyFlashing = true;
            try
            {
                RunImport(e.Argument);
            }
            catch (InvalidOperationException ex)
            {
                Trace.WriteLine(ex);
                e.Result = new MessageBoxParameters("Error adding data to comparison. See App Trace for further details.", "Error Adding Data", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool GenericFileImport()
        {
            GenericErrorText = string.Empty;
            HasGenericAddError = false;
            var transaction = TransactionManager.TransactionBroker.Create<Transaction>("Support.Transactions.ImportGenericDataToComparison");
            // With no name given, the data set is called GenericData_ followed by the current long
            // time, for example GenericData_3:15:42 PM. The remaining fields follow in order:
            // complex flag, layout, second path, sample frequency, and true.
            transaction.SetScriptableProperties($"{GenericFilePath}, {(!string.IsNullOrEmpty(GenericDataSetName) ? GenericDataSetName : $"GenericData_{DateTime.Now.ToLongTimeString()}")}," +
                $"{string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}, true", IsComplex, SelectedComplexOption, secondFilePath, SampleFrequency)}");
            TransactionManager.ExecuteTransaction(transaction);
            // The count is set to 1 before the check and put back to 0 when the transaction fails.
            uploadCount = 1;
            if (transaction.HasException)
            {
                GenericErrorText = transaction.ErrorCause.RootExceptionMessage();
                HasGenericAddError = true;
                uploadCount = 0;
            }

            return !HasGenericAddError;
        }
    }
}
