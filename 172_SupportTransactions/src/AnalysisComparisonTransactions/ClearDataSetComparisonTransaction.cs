using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Transactions;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction for clearing data set comparison tool.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "ClearDataSetComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Clears all data from the data set comparison tool.")]
	public class ClearDataSetComparisonTransaction : Transaction
	{
		private ComparisonManager comparisonManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClearDataSetComparisonTransaction"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public ClearDataSetComparisonTransaction(ComparisonManager comparisonManager)
		{
			// The manager is shared with other comparison transactions; clearing here empties the
			// data they see.
			this.comparisonManager = comparisonManager;
		}

		/// <summary>
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// Removes every data set and series from the tool.
			comparisonManager.ClearAllData();
		}
	}
}
