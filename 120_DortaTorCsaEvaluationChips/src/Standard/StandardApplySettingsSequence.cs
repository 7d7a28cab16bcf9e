/*
 * Aligns the hardware with the software state as a scriptable transaction. It first writes the
 * whole register map through a WriteRegisterMapTransaction. Then, if the context exposes GPIO
 * ports and defines a WriteGpios sequence, it runs that sequence as well, with both steps going
 * through the TransactionManager.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    using DortaTor.Csa.Transactions;

    [ContextName("ApplySettings")]
    [Transaction(
        IsScriptable = true,
        UpdatesHardware = true,
        ScriptedName = "@ApplySettings",
        HelpText = "Attempt to align Device state to the Current Software state. Note action changes from context to context, example contexts include Chip and Memory map. To change context see SET CONTEXT.")]
    public class StandardApplySettingsSequence : DeviceSequenceTransaction
    {
        private WriteRegisterMapTransaction mapWrite;

        public StandardApplySettingsSequence()
            : base(true)
        {
        }

        protected override void DoInvoke()
        {
            // The map-write transaction is created once and reused on later invocations, and its
            // properties are reassigned on every run below.
            if (mapWrite == null)
            {
                mapWrite = TransactionManager.TransactionBroker.Create<WriteRegisterMapTransaction>();
            }

            mapWrite.Context = Context;
            mapWrite.ForceWrite = false;
            mapWrite.MapName = "All";
            TransactionManager.ExecuteTransaction(mapWrite);
            // This runs before the GPIO step, so any exception it raises leaves the GPIOs
            // untouched.
            mapWrite.TryThrow();

            var port = Context as IGpioPortProvider;
            // If the context has no GPIO provider, no ports, or no WriteGpios sequence, the GPIO
            // step is skipped without error.
            if (port != null && port.Ports.Any())
            {
                var ctx = Context as IDevice;
                DeviceSequenceTransaction seq;
                if (ctx != null && ctx.Sequences.TryGetSequence(DeviceSequenceId.WriteGpios, out seq))
                {
                    TransactionManager.ExecuteTransaction(seq);
                    seq.TryThrow();
                }
            }
        }
    }
}
