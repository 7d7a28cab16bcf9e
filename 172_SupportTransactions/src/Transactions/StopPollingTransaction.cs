using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;

namespace Support.Transactions.Transactions
{
	/// <summary>
	/// Transaction to stop a device transaction getting polled by GUI views
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "StopPolling", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Stops the polling on a specified transaction.")]
	public class StopPollingTransaction : Transaction, IContextAware
	{
		/// <summary>
		/// Gets the context this transaction will execute within.
		/// Context can also get set via scripting using the gofigure wizard.
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// Gets or sets the property which defines the device transaction to stop polling
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the transaction to start polling.")]
		public string TransactionName { get; set; }

		/// <summary>
		/// Main method for the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			// Only a device context has sequences; any other context, including null, throws
			// below.
			if (Context is IDevice device)
			{
				// An unknown name is ignored silently, so stopping a sequence that does not exist
				// is not an error.
				if (device.Sequences.TryGetSequence(TransactionName, out DeviceSequenceTransaction transaction))
				{
					// Stopping is done only when polling, so repeated stops are harmless.
					if (transaction.IsPolling())
					{
						transaction.StopPolling();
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
