/*
 * Runs a fixed reset sequence on the device: it writes startup values to registers 0, 5, A, 7 and
 * 8 in that order and then reads back the whole register map. The transaction objects are created
 * once, reused across invocations, and pointed at the current Context each time. Each helper sets
 * fields on one shared transaction and executes it right away.
 */
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Chip.ADMV1013.Sequences
{
    [ContextName("Reset")]
    public class Reset : DeviceSequenceTransaction
    {
        //Reset Variables
        
        WriteRegisterTransaction writeRegister;
        ReadBitfieldTransaction readBitfield;
        ReadRegisterMapTransaction readRegistermap;
        ReadRegisterTransaction readregister;
        WriteBitfieldTransaction writeBitfield;

        //Reset Values
        private const int Reg0DefaultReset_Version4 = 0x40A4;
        private const int Reg0DefaultParity_Version4 = 0x80A4;


        private const int Reg0 = 0x0;
        private const int Reg7 = 0x7;
        private const int Reg8 = 0x8;
        private const int Reg5 = 0x5;
        private const int RegA = 0xA;

        private const int Reg5default_value = 0x5051;
        private const int RegAstartup = 0xE700;
        private const int Reg7startup = 0xFFFC;
        private const int Reg8startup = 0xFFFC;

        /// <summary>
        /// Register 0 is written twice, so it ends up holding the second value. The writes run in
        /// the listed order through the one shared write transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            var chip = (StandardMemoryChip)Context;

            Init();
            DoWriteRegister(Reg0, Reg0DefaultReset_Version4);
            DoWriteRegister(Reg0, Reg0DefaultParity_Version4);
            DoWriteRegister(Reg5, Reg5default_value);
            DoWriteRegister(RegA, RegAstartup);
            DoWriteRegister(Reg7, Reg7startup);  //0xFFFC
            DoWriteRegister(Reg8, Reg8startup);  //0xFFFC


            // The register map is read only after every write has been issued. Of all the
            // transactions here, only this read is checked with TryThrow.
            TransactionManager.ExecuteTransaction(readRegistermap);
            readRegistermap.TryThrow();
        }

        private void Init()
        {
            // Only writeRegister is tested because all five transactions are created together, so
            // a non-null writeRegister means the others exist too.
            if (writeRegister == null)
            {
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
                readBitfield = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();
                readRegistermap = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
                readregister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
                writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            }

            // Context is reassigned on every invocation, even for reused transactions, so they
            // always act on the device this sequence is currently running against.
            writeRegister.Context = Context;
            readBitfield.Context = Context;
            readRegistermap.Context = Context;
            readregister.Context = Context;
            writeBitfield.Context = Context;
        }
        /// <summary>
        /// Address and Data overwrite the previous call's values on the shared transaction, so they
        /// must be set just before executing it.
        /// </summary>
        private void DoWriteRegister(int address, BigInteger data)  
        {
            writeRegister.Address = address;
            writeRegister.Data = data;
            TransactionManager.ExecuteTransaction(writeRegister);
        }
        private void DoWriteBitfield(string bitfieldname, BigInteger data)
        {
            writeBitfield.BitfieldName = bitfieldname;
            writeBitfield.Data = data;
            TransactionManager.ExecuteTransaction(writeBitfield);

        }
        /// <summary>
        /// Result is read from the shared transaction straight after it executes, because the next
        /// call replaces it.
        /// </summary>
        private BigInteger DoReadBitfield(string bitfieldname)
        {
            readBitfield.BitfieldName = bitfieldname;
            TransactionManager.ExecuteTransaction(readBitfield);
            return readBitfield.Result;
        }

        private BigInteger DoReadRegister(int address)
        {
            readregister.Address = address;
            TransactionManager.ExecuteTransaction(readregister);
            return readregister.Result;
        }
    }
}
