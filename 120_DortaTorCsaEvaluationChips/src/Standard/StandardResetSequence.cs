using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Puts the chip's registers (and their bit fields) back to the reset values of its register map and writes
    /// every register of the map, so that the device holds them too. The chip's other parameters keep their values.
    /// </summary>
    [ContextName("Reset")]
    [Transaction(
        IsScriptable = true,
        UpdatesHardware = true,
        ScriptedName = "@Reset",
        HelpText = "Sets the registers of the device to their reset values and writes them to the device.")]
    public class StandardResetSequence : DeviceSequenceTransaction
    {
        public StandardResetSequence()
            : base(true)
        {
        }

        protected override void DoInvoke()
        {
            ((IDeviceParameterManagement)Context).RestoreParameterDefaults(p => p is IBitField);

            var mapWrite = TransactionManager.TransactionBroker.Create<WriteRegisterMapTransaction>();
            mapWrite.Context = Context;
            mapWrite.ForceWrite = true;
            mapWrite.MapName = "All";
            TransactionManager.ExecuteTransaction(mapWrite);
            mapWrite.TryThrow();
        }
    }
}
