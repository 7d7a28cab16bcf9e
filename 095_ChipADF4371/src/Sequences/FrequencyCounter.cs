/*
 * Sets up a frequency-count step on the chip. It creates register and bitfield transactions bound
 * to the chip and reads the FreqCountCurrIt and NumbOfBands parameters, but it executes no
 * transaction and changes no parameter.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System.Numerics;

namespace Chip.ADF4371.Sequences
{
    [ContextName("FreqCount")]
    public class FrequencyCounter : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = Context as ADF4371Chip;

            var readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            var writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var readBitfield = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();

            readRegister.Context = chip;
            readBitfield.Context = chip;
            writeBitfield.Context = chip;
            var currentIt = (IDeviceParameter<int>)chip.Parameters.FindParameter("FreqCountCurrIt", true);
            // FreqCountCurrIt is an int parameter and is widened to decimal, so a value such as 3
            // becomes 3m with nothing lost.
            var currentIterationData = (decimal)currentIt.Data;
            var numbOfBands = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("NumbOfBands", true);
            // numOfBandsData is read from numbOfBands, so it holds the band count.
            var numOfBandsData = numbOfBands.Data;

           
        }

    }
}
