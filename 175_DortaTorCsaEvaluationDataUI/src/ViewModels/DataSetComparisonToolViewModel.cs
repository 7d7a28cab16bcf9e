using System.Collections.ObjectModel;
using System.IO;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.Logging;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
	/// <summary>
	///     Main view model for the data set comparison tool.
	/// </summary>
	public class DataSetComparisonToolViewModel : ViewModelBase
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="DataSetComparisonToolViewModel" /> class.
		/// </summary>
		/// <param name="comparisonManager">Shared manager for the tool.</param>
		/// <param name="fileDialog">The file dialog.</param>
		/// <param name="messageBoxService">The message box service.</param>
		public DataSetComparisonToolViewModel(
			ComparisonManager comparisonManager, 
			IFileDialogService fileDialog,
			IMessageBoxService messageBoxService)
		{
			// All three services are required; a null argument fails here instead of later inside
			// a command.
			comparisonManager.AssertNotNull(nameof(comparisonManager));
			fileDialog.AssertNotNull(nameof(fileDialog));
			messageBoxService.AssertNotNull(nameof(messageBoxService));

			fileDialogService = fileDialog;
			this.messageBoxService = messageBoxService;

			FftGraph = new ComparisonGraphViewModel(comparisonManager, "FFT");
			WaveformGraph = new ComparisonGraphViewModel(comparisonManager, "Waveform");

			// Setup the Graph managers.
			var graphManagers = new Collection<ComparisonGraphViewModel> { FftGraph, WaveformGraph };

			// Setup all the process viewmodels.
			AddDataWizardViewModel = new AddDataWizardViewModel(
				fileDialog,
				comparisonManager,
				graphManagers,
				messageBoxService);

			// One results table covers both "FFT" and "AveragingFFT"; averaging rows are told
			// apart by their "_AVG" suffix.
			FftResults = new ComparisonResultsViewModel(comparisonManager, fileDialog, new Collection<string> { "FFT", "AveragingFFT" });
			WaveformResults = new ComparisonResultsViewModel(comparisonManager, fileDialog, "Waveform");
			SaveLayout = new Command(this, o => true, SaveCurrentLayout);
			LoadLayout = new Command(this, o => true, LoadLayoutFromFile);
			ResetLayout = new Command(this, o => true, DoResetLayout);
		}

        /// <summary>
        /// Gets the FFT graph.
        /// </summary>
        /// <value>
        /// The FFT graph.
        /// </value>
        public ComparisonGraphViewModel FftGraph { get; }

        /// <summary>
        /// Gets the waveform graph.
        /// </summary>
        /// <value>
        /// The waveform graph.
        /// </value>
        public ComparisonGraphViewModel WaveformGraph { get; }

        /// <summary>
        /// Gets the FFT results.
        /// </summary>
        /// <value>
        /// The FFT results.
        /// </value>
        public ComparisonResultsViewModel FftResults { get; }

        /// <summary>
        /// Gets the waveform results.
        /// </summary>
        /// <value>
        /// The waveform results.
        /// </value>
        public ComparisonResultsViewModel WaveformResults { get; }

        /// <summary>
        /// Gets the add data wizard view model.
        /// </summary>
        public AddDataWizardViewModel AddDataWizardViewModel { get; }

        /// <summary>
        ///     Gets the save layout command.  For restoring customized layout on open.
        /// </summary>
        public Command SaveLayout { get; }

        /// <summary>
        ///     Gets the load layout command.  For restoring customized layout on open.
        /// </summary>
        public Command LoadLayout { get; }

        /// <summary>
        /// Gets the Reset Layout Command
        /// </summary>
        public Command ResetLayout { get; }
        
        /// <summary>
        /// Before the saved default is applied, the current layout is captured in memory, and Reset
        /// restores that capture. When the file is missing, only the capture happens.
        /// </summary>
        private void LoadLayoutFromFile(object o)
        {
            if (o is RadDocking radDocking)
            {
                memoryStream = new MemoryStream();
                radDocking.SaveLayout(memoryStream);
                string layoutPath =
                    Path.Combine(ApplicationDataPathSettings.DefaultLayoutsFolder, "DefaultComparisonLayout.xml");
                if (File.Exists(layoutPath))
                {
                    using (var layoutStream = File.Open(layoutPath, FileMode.Open))
                        radDocking.LoadLayout(layoutStream);
                }
            }
        }

        private void SaveCurrentLayout(object o)
        {
            if (o is RadDocking radDocking)
            {
                try
                {
                    string layoutPath =
                        Path.Combine(ApplicationDataPathSettings.DefaultLayoutsFolder, "DefaultComparisonLayout.xml");
                    // FileMode.Create overwrites any earlier saved layout.
                    using (var layoutStream = File.Open(layoutPath, FileMode.Create))
                        radDocking.SaveLayout(layoutStream);
                }
                catch (IOException ioe)
                {
                    MessageBoxParameters mbParams = new MessageBoxParameters(
                        "Unable to save layout. See App Trace for further information.", "Error Saving Layout",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    messageBoxService.ShowMessageBox(mbParams);
                    System.Diagnostics.Trace.WriteLine(ioe);
                }
            }
        }

        private void DoResetLayout(object o)
        {
            if (o is RadDocking radDocking)
            {
                // Reset relies on Load having run first; until then the stream is null. Each Load
                // replaces the stream with a new capture.
                memoryStream.Seek(0, SeekOrigin.Begin);
                radDocking.LoadLayout(memoryStream);
            }
        }

        private MemoryStream memoryStream;
        private readonly IFileDialogService fileDialogService;
        private readonly IMessageBoxService messageBoxService;
    }
}
