using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Transactions;
using System.IO;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction to import ACE Sample data to the data set comparison tool
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "ImportSampleDataToComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Imports ACE sample data to the Data Set Comparison Tool.")]
	public class ImportSampleDataToComparisonTransaction : AddDataToComparisonTransactionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportSampleDataToComparisonTransaction"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public ImportSampleDataToComparisonTransaction(ComparisonManager comparisonManager)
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
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// Imported data goes straight into the comparison store, where UpdateComparisonView
			// will look for the newest set.
			ImportSampleDataTransaction importTrans = TransactionManager.TransactionBroker.Create<ImportSampleDataTransaction>();
			importTrans.DataSetName = DataSetName;
			importTrans.DataStore = ComparisonManager.DataStore;
			importTrans.MergeMode = MergeOption.None;
			// FilePath is split into folder and file name so the filter picks out this single
			// file; the format is fixed as csv.
			importTrans.ImportPath = Path.GetDirectoryName(FilePath);
			importTrans.FileFilter = Path.GetFileName(FilePath);
			importTrans.FileFormat = "csv";
			TransactionManager.ExecuteTransaction(importTrans);
			// Rethrows any import failure so the view is not updated with missing data.
			importTrans.TryThrow();
			UpdateComparisonView();
		}
	}
}
