/*
 * Runs as a scriptable sequence that reads every register in the map named All back from the
 * device, by handing the work to a raw register-map read transaction run through the transaction
 * manager.
 */
using DortaTor.Csa;

using DortaTor.Csa.Transactions;

using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;

using DortaTor.Csa.Evaluation.MemoryMap;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
	[ContextName("DiffSettings")]
    [Transaction(IsScriptable = true, UpdatesSoftware = true, ScriptedName = "@DiffSettings", HelpText = "Check the settings held in software compared to those held on the device, this may simply indicate that the settings are not the same.")]
    public class StandardDiffSettingsSequence : DeviceSequenceTransaction
    {
        private RawReadRegisterMapTransaction readBackSettings;

        public StandardDiffSettingsSequence() : base(true)
        {
            
        }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // The child transaction is created on the first run and reused on later runs.
            if (readBackSettings == null)
            {
				readBackSettings = TransactionManager.TransactionBroker.Create<RawReadRegisterMapTransaction>();
            }

			// The context is copied on every run so the read uses this sequence's current context.
			readBackSettings.Context = Context;

            readBackSettings.MapName = "All";

            TransactionManager.ExecuteTransaction(readBackSettings);

            // Rethrows any child failure so this sequence fails too.
            readBackSettings.TryThrow();
        }
	}
}
