using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;

namespace Support.Transactions.Transactions
{
	/// <summary>
	/// Transaction to start/stop polling on transaction that has that transaction as its registered sequence.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "TogglePolling", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Toggles the polling on a specified transaction.")]
	public class TogglePollingTransaction : Transaction, IContextAware
	{
		/// <summary>
		/// Gets the context this transaction will execute within.
		/// Context can also get set via scripting using the gofigure wizard.
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// Gets or sets the name of the transaction to toggle polling on.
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
			// Unlike start and stop, a missing sequence on a valid device also lands in the
			// throwing branch.
			IDevice device = Context as IDevice;
			if (!(device is null) && device.Sequences.TryGetSequence(TransactionName, out DeviceSequenceTransaction transaction))
			{
				// The toggle depends on the current polling state, so two quick toggles return to
				// the original state.
				if (!transaction.IsPolling())
				{
					// The interval applies only when starting; stopping ignores PollingInterval.
					transaction.StartPolling(PollingInterval);
				}
				else
                {
					transaction.StopPolling();
                }
			}
			else
			{
				throw new NotSupportedException($"Device sequence transaction not found. \nPlease check the context is correct and the device sequence transaction is registered in the device.");
			}
		}
	}
}
