/*
 * Puts the SPI port into four-wire mode when the sequence runs on a device whose parent is named
 * "AD9576 Board". It reads register 0x00 first and writes 0x24 only if the value read differs. The
 * reader and writer transactions are created once per instance and pointed at the current context
 * on each run.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Transactions;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Chip.AD9576.Sequences
{
    [ContextName("SetupSPI")]
    public class SetupSPI : DeviceSequenceTransaction
    {
        private WriteRegisterTransaction _registerWriter;
        private RawReadRegisterTransaction _registerReader;

        protected override void DoInvoke()
        {
            // Under any other parent the sequence does nothing.
            if(base.Context.Parent.Name == "AD9576 Board")
            {
                Init();

                //Switch to four-wire mode if not in already
                BigInteger sdo = ReadRegister(0x00);

                if (sdo != 0x24)
                {
                    //Set to four-wire mode
                    WriteRegister(0x00, 0x24);
                }
            }
        }

        private void Init()
        {
            if (this._registerWriter == null)
            {
                this._registerWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            // Context is set on every call, not only at creation, so a reused instance always
            // targets the current context.
            this._registerWriter.Context = base.Context;

            if (this._registerReader == null)
            {
                this._registerReader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            }

            this._registerReader.Context = base.Context;
        }

        private void WriteRegister(int address, BigInteger data)
        {
            _registerWriter.Address = address;
            _registerWriter.Data = data;
            TransactionManager.ExecuteTransaction(_registerWriter);
        }

        private BigInteger ReadRegister(int address)
        {
            _registerReader.Address = address;
            TransactionManager.ExecuteTransaction(_registerReader);
            // Result holds the raw value read by the transaction just executed.
            return _registerReader.Result;
        }
    }
}
