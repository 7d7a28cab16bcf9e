using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using System.Linq;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction Base class for adding data to the analysis comparison tool
	/// </summary>
	public class AddDataToComparisonTransactionBase : Transaction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddDataToComparisonTransactionBase"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public AddDataToComparisonTransactionBase(ComparisonManager comparisonManager)
		{
			ComparisonManager = comparisonManager;
			ExecuteFromUi = false;
			// Always 1 and never changed, so every Add event reports one data set.
			DataSetCount = 1;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not the transaction has been run from the UI.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 6, DefaultValue = "false", HelpText = "Indicates if the transaction has been run from the UI.")]
		public bool ExecuteFromUi { get; set; }

		/// <summary>
		/// Gets a reference to the comparison manager.
		/// </summary>
		protected ComparisonManager ComparisonManager { get; }

		/// <summary>
		/// Gets a value indicating how many data sets were added to the comparison manager.
		/// </summary>
		protected int DataSetCount { get; }

		/// <summary>
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
		}

		/// <summary>
		/// Adds data to the comparison manager.
		/// </summary>
		protected void UpdateComparisonView()
		{
			// Source paths are set before analysis because RunAnalyzer keys stored results by each
			// series' first history source path.
			ComparisonManager.SetSeriesSourcePath();
			RunAnalyzers();
			// Analysis runs before adding to the comparison so the FFT and Waveform series are
			// present when the view takes the data.
			ComparisonManager.AddDataToComparison();

			// A UI-initiated run does not raise Add here.
			if (!ExecuteFromUi)
			{
				ComparisonManager.RaiseDataChangedEvent(ComparisonEventType.Add, DataSetCount);
			}
		}

		/// <summary>
		/// Runs the data through the analyzer.
		/// </summary>
		/// <param name="analyzer">The analyzer to run.</param>
		/// <param name="analysisType">The type of analysis performed.</param>
		/// <param name="series">The series to run the analyzer over.</param>
		/// <param name="dataSet">The data set to store the results in.</param>
		protected void RunAnalyzer(ISampleAnalyzer analyzer, string analysisType, ISampleData series, DataSet dataSet)
		{
			analyzer.ProcessData(series);
			// A series with no history gives a null source path, which is passed through
			// unchanged.
			dataSet.StoreSeries(series.DataHistory.FirstOrDefault()?.SourcePath, analysisType, analyzer);
			IDeviceParameterCollection results = analyzer.GetAnalysisResults();
			dataSet.StoreResults(series.DataHistory.FirstOrDefault()?.SourcePath, analysisType, results);
		}

		/// <summary>
		/// Runs the analyzers over the comparison manager's data.
		/// </summary>
		private void RunAnalyzers()
		{
			// Only the newest data set in the store is analysed; older sets keep their existing
			// analysis.
			DataSet mostRecentData = ComparisonManager.DataStore.History.FirstOrDefault();
			var raw = mostRecentData?.GetAllSeries<ISampleData>("RawSamples");

			// When the store is empty or holds no RawSamples, nothing is analysed.
			raw?.ForEach(s =>
			{
				// Fresh analyzers with default settings are created per series, so no state
				// carries over between series.
				RunAnalyzer(new CommonFFTAnalyzer(new FFTSettings(), false), "FFT", s, mostRecentData);
				RunAnalyzer(new WaveformAnalyzer(new WaveformSettings()), "Waveform", s, mostRecentData);
			});
		}
	}
}
