using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Transactions;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction to refresh the data in the data set comparison tool
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "RefreshComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Refresh the data in the comparison tool.")]
	public class RefreshComparisonTransaction : Transaction
	{
		private readonly ComparisonManager comparisonManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="RefreshComparisonTransaction"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public RefreshComparisonTransaction(ComparisonManager comparisonManager)
		{
			this.comparisonManager = comparisonManager;
		}

		/// <summary>
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// Zero data sets are reported because nothing is added; listeners just redraw from the
			// current store.
			comparisonManager.RaiseDataChangedEvent(ComparisonEventType.Refresh, 0);
		}
	}
}
