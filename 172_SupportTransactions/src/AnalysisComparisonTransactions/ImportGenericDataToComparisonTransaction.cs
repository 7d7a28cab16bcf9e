using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Transactions;
using System.IO;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction to import generate data to the data set comparison tool
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "ImportGenericDataToComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Imports generic sample data to the Data Set Comparison Tool.")]
	public class ImportGenericDataToComparisonTransaction : AddDataToComparisonTransactionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportGenericDataToComparisonTransaction"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public ImportGenericDataToComparisonTransaction(ComparisonManager comparisonManager)
			: base(comparisonManager)
		{
		}

		/// <summary>
		/// Gets or sets the file path.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The RawSamples file path.")]
		public string FilePath { get; set; }

		/// <summary>
		/// Gets or sets the data set name.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "", HelpText = "The data set name.")]
		public string DataSetName { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if the data being input is complex.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "false", HelpText = "A boolean indicating if the data is complex")]
		public bool IsComplex { get; set; }

		/// <summary>
		/// Gets or sets the way in which the complex data is input.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 3, DefaultValue = "", HelpText = "The type of complex data.")]
		public string ComplexOption { get; set; }

		/// <summary>
		/// Gets or sets the second file path.  This is only valid for complex values stored in two separate files.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 4, DefaultValue = "", HelpText = "The second file path for complex file separated data.")]
		public string SecondFilePath { get; set; }

		/// <summary>
		/// Gets or sets the sample frequency to be used in the fft.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 5, DefaultValue = "", HelpText = "The second file path for complex file separated data.")]
		public decimal SampleFrequency { get; set; }

		/// <summary>
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// The comparison store is the target of the import, so imported data lands where
			// UpdateComparisonView analyses it.
			ImportGenericDataTransaction importTrans = TransactionManager.TransactionBroker.Create<ImportGenericDataTransaction>();
			importTrans.DataSetName = DataSetName;
			importTrans.ComplexOption = ComplexOption;
			importTrans.IsComplex = IsComplex;
			importTrans.SecondFilePath = SecondFilePath;
			importTrans.SampleFrequency = SampleFrequency;
			importTrans.DataStore = ComparisonManager.DataStore;
			// Merge mode None adds a new data set, so the newest history entry is the imported one.
			importTrans.MergeMode = MergeOption.None;
			// FilePath is split into folder and file name because the import scans a folder with a
			// filter; the filter matches just that one file.
			importTrans.ImportPath = Path.GetDirectoryName(FilePath);
			importTrans.FileFilter = Path.GetFileName(FilePath);
			// The format is fixed as csv whatever the file's extension.
			importTrans.FileFormat = "csv";
			TransactionManager.ExecuteTransaction(importTrans);
			// Rethrows any import failure, so the view is updated only after a successful import.
			importTrans.TryThrow();
			// Runs FFT and Waveform analysis over the newest data set and adds it to the
			// comparison.
			UpdateComparisonView();
		}
	}
}
