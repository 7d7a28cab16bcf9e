// Written from its callers (the AD7616 and AD7616P ConfigureChannels sequences, which reset the chip before they write
// a sequencer of more than two steps): a hardware reset through the chip's !RESET pin.
using System.Linq;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Chip.AD7616.Sequences
{
    /// <summary>
    /// Pulses the chip's !RESET pin low and high again (written to the hardware by the chip's WriteGpios sequence),
    /// then reads the register map back, so that a map write afterwards sends every register the reset changed.
    /// </summary>
    [ContextName("Reset")]
    public class AD7616ResetSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            // The pin reaches the board's port through the port's pin binding; ConfigureChannels runs this reset with the
            // chip's bindings, its port's included, off (it turns them all on again after its map write).
            ((IGpioPortProvider)Context).Ports.Single(p => p.Name == "Port 5").EnableBindings();
            foreach (var level in new[] { false, true })
            {
                var writePin = TransactionManager.TransactionBroker.Create<WriteGpioTransaction>();
                writePin.Context = Context;
                writePin.PortName = "Port 5";
                writePin.PinName = "!RESET";
                writePin.Data = level;
                TransactionManager.ExecuteTransaction(writePin);
                writePin.TryThrow();
            }

            var readMap = TransactionManager.TransactionBroker.Create<RawReadRegisterMapTransaction>();
            readMap.Context = Context;
            TransactionManager.ExecuteTransaction(readMap);
            readMap.TryThrow();
        }
    }
}
