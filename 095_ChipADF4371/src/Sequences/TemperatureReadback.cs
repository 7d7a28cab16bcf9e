/*
 * Measures the chip temperature with the on-chip ADC. DoInvoke reads the SD_EN_FRAC0 and R_WORD
 * parameters and then calls TempReadback. TempReadback enables the ADC, starts a conversion, sets
 * VCO_FSM_READBACK to 5 and reads register 0x6E. It then stores the converted value in TempDegC
 * and disables the ADC again.
 */
using System.Linq;
using System.Threading;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Control;

namespace Chip.ADF4371.Sequences
{
    [ContextName("TempReadback")]
    public class TemperatureReadback : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var owner = this.Context as ADF4371Chip;

            var write = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var read = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            var read_bf = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();
            var frac_word = (IDeviceParameter<int>)owner.Parameters.FindParameter("SD_EN_FRAC0", true);
            var r_word = (IDeviceParameter<byte>)owner.Parameters.FindParameter("R_WORD", true);


            read_bf.Context = owner;
            write.Context = owner;
            read.Context = owner;

            var fracP = frac_word.Data;
            var R_word = r_word.Data;

            TempReadback();

        }

        /// <summary>
        /// Creates its own transactions and binds them to the chip, so it does not depend on the
        /// ones set up in DoInvoke.
        /// </summary>
        private void TempReadback()
        {
            var owner = this.Context as ADF4371Chip;

            var write = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var read = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            var read_bf = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();

            var temp_deg_C = (IDeviceParameter<decimal>)owner.Parameters.FindParameter("TempDegC", true);             //Read back value ADC result from register 0x6E


            read_bf.Context = owner;
            write.Context = owner;
            read.Context = owner;


            // The ADC is enabled before the conversion is started, and the same write transaction
            // is reused for each bitfield.
            write.BitfieldName = "ADC_ENABLE";
            write.Data = 1;
            TransactionManager.ExecuteTransaction(write);


            write.BitfieldName = "ADC_CONVERSION";
            write.Data = 1;

            TransactionManager.ExecuteTransaction(write);

            // The 1 ms pauses separate the conversion start, the readback selection and the
            // register read.
            Thread.Sleep(1);

            write.BitfieldName = "VCO_FSM_READBACK";
            write.Data = 5;
            TransactionManager.ExecuteTransaction(write);

            Thread.Sleep(1);

            read.Address = 0x6E;

            TransactionManager.ExecuteTransaction(read);

            // The cast unboxes the result as a decimal. Subtracting 83.5 gives degrees Celsius;
            // for example, a raw 108 becomes 24.5.
            double tempDegree = (double)(decimal)read.Result - 83.5;

            temp_deg_C.Data = (decimal)tempDegree;

            // The ADC is switched off only after the temperature has been stored.
            write.BitfieldName = "ADC_ENABLE";
            write.Data = 0;

            TransactionManager.ExecuteTransaction(write);
        }

    }
}
