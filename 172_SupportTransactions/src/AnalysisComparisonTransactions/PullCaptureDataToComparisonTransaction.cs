using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;


namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction to pull capture data into the data set comparison tool
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "PullAllCaptureDataToComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Pull capture data and add it to the data set comparison tool.")]
	public class PullCaptureDataToComparisonTransaction : AddDataToComparisonTransactionBase, IContextAware
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PullCaptureDataToComparisonTransaction"/> class.
		/// </summary>
		public PullCaptureDataToComparisonTransaction(ComparisonManager comparisonManager)
			: base(comparisonManager)
		{
		}

		/// <summary>
		/// Gets the context this transaction will execute within.
		/// Context can also get set via scripting using the gofigure wizard.
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// Main method for invoking the transaction.  
		/// </summary>
		protected override void DoInvoke()
		{
			// The capture device comes from Context, and the pulled data goes into the comparison
			// store.
			var pullTransaction = TransactionManager.TransactionBroker.Create<PullAllCaptureDataToStoreTransaction>();
			pullTransaction.Context = Context;
			pullTransaction.TargetStore = ComparisonManager.DataStore;
			TransactionManager.ExecuteTransaction(pullTransaction);
			// Rethrows any pull failure so no missing data is registered or shown.
			pullTransaction.TryThrow();
			// Pulled data is registered with the manager before the analysis and view update.
			ComparisonManager.AddPulledData();
			UpdateComparisonView();
		}
	}
}
