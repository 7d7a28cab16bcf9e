using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Transactions;

namespace Support.Transactions.Transactions
{
	/// <summary>
	/// Transaction to perform a raw capture which streams data to a file.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "RawCaptureToFile", UpdatesHardware = true, UpdatesDevice = true, UpdatesSoftware = true, HelpText = "Run a capture streaming the raw data to a binary file and wait until data capture complete.")]
	public class RawCaptureToFileTransaction : AsyncRawCaptureToFileTransaction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RawCaptureToFileTransaction"/> class.
		/// </summary>
		public RawCaptureToFileTransaction(IFileStreamProvider provider)
			: base(provider)
		{
		}

		/// <summary>
		/// Gets or sets the time in milliseconds to wait for the transaction, default is 1000 ms.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 6, DefaultValue = "1000", HelpText = "The length of time to wait for the capture to complete.")]
		public int WaitTimeout { get; set; } = 1000;

		/// <summary>
		/// Gets or sets a value indicating whether the transaction blocks.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 7, HelpText = "Block on the UI thread", DefaultValue = "true")]
		public bool Blocking { get; set; } = true;

		/// <summary>
		/// Main method for the transaction.
		/// </summary>
		protected override string DoInvokeForResult()
		{
			// The base call starts the capture and returns its string result; the wait below runs
			// after it so the capture is already streaming when waiting begins.
			var result = base.DoInvokeForResult();
			// The wait is a separate transaction so it goes through the transaction manager,
			// picking up this transaction's context, tag, export path, timeout and blocking
			// choice.
			var waitTransaction = TransactionManager.TransactionBroker.Create<WaitOnRawCaptureToFileTransaction>();
			waitTransaction.Context = Context;
			waitTransaction.WaitTimeout = WaitTimeout;
			waitTransaction.Tag = Tag;
			waitTransaction.Blocking = Blocking;
			waitTransaction.ExportPath = ExportPath;
			// The result of the wait transaction is not checked here; the capture result is
			// returned whatever the wait outcome.
			TransactionManager.ExecuteTransaction(waitTransaction);
			return result;
		}
	}
}
