using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;

namespace Support.Transactions.Transactions
{
	/// <summary>
	/// Transaction to start polling a transaction that has that transaction as its registered sequence.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "StartPolling", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Starts the polling on a specified transaction.")]
	public class StartPollingTransaction : Transaction, IContextAware
	{
		/// <summary>
		/// Gets the context this transaction will execute within.
		/// Context can also get set via scripting using the gofigure wizard.
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// Gets or sets the name of the transaction to start polling.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the transaction to start polling.")]
		public string TransactionName { get; set; }

		/// <summary>
		/// Gets or sets the interval in milliseconds that the transaction will execute.
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "10", HelpText = "The interval in milliseconds that a transaction will execute.")]
		public int PollingInterval { get; set; }

		/// <summary>
		/// Main method for the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// Only a device context has sequences; any other context, including null, throws
			// below.
			if (Context is IDevice device)
			{
				// An unknown name is ignored silently, and the not-found exception is thrown only
				// for a non-device context.
				if (device.Sequences.TryGetSequence(TransactionName, out DeviceSequenceTransaction transaction))
				{
					// Starting is skipped when already polling, so a running poll keeps its
					// current interval even if PollingInterval differs.
					if (!transaction.IsPolling())
					{
						// PollingInterval is in milliseconds; the scripted default is 10, but a
						// directly created instance starts at 0.
						transaction.StartPolling(PollingInterval);
					}
				}
			}
			else
			{
				throw new NotSupportedException($"Device sequence transaction not found. \nPlease check the context is correct and the device sequence transaction is registered in the device.");
			}
		}
	}
}
