using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Transactions;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction to delete one series from the Data Set Comparison Tool
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "DeleteSeriesFromComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Delete one series from the Data Set Comparison.")]
	public class DeleteSeriesFromComparisonTransaction : Transaction
	{
		private readonly ComparisonManager comparisonManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteSeriesFromComparisonTransaction"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public DeleteSeriesFromComparisonTransaction(ComparisonManager comparisonManager)
		{
			// The manager is shared with the other comparison transactions, so a deletion here is
			// visible to them.
			this.comparisonManager = comparisonManager;
		}

		/// <summary>
		/// Gets or sets the series name.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The data set series name")]
		public string SeriesName { get; set; }

		/// <summary>
		/// Gets or sets the series type id.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The data set series type")]
		public string SeriesType { get; set; }

		/// <summary>
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// The name and type together pick the series; both default to empty when scripted and
			// are passed unchanged.
			comparisonManager.DeleteSeries(SeriesName, SeriesType);
		}
	}
}
