using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster;
using DortaTor.Csa.Numerics;
using sdpApi1.Peripherals;
using System;
using System.Linq;
using System.Numerics;

namespace Chip.GenericFpga.HadFpgaSupport
{
    /// <summary>
    /// Register controller that sends register reads and writes through one shared FPGA register IO
    /// object, under the controller lock.
    /// </summary>
    public class HadFx3FpgaRegisterController : RegisterControllerBase
    {
        /// <summary>
        /// Need a persistent FPGA register IO because the SdpIo is persisted by the Fpga object.
        /// If a new FPGA register IO object was created each time, the Fpga object would reinitialize
        /// the shared SdpIo each time, which creates significant overhead.
        /// </summary>
        private HadFx3FpgaRegisterIo fpgaIo;
        public HadFx3FpgaRegisterController()
        {
        }

        /// <inheritdoc/>
        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            BigInteger[] result = null;
            Action operation = () =>
            {
                // Addresses are read in one batch, and the results come back in the same order as
                // the registers argument.
                var readVals = fpgaIo.ReadRegisters(registers.Select(r => r.Address).ToArray(registers.Length));
                result = readVals.Select(d => (BigInteger)d).ToArray(registers.Length);
            };

            DoFpgaRegisterIo(operation);
            return result;
        }

        /// <inheritdoc/>
        public override void WriteRegisters(params IRegister[] registers)
        {
            Action operation = () =>
            {
                // this batches the writes into a single SPI wire request
                using (fpgaIo.BeginSequence())
                {
                    for(int i = 0; i < registers.Length; ++i)
                    {
                        // Only the low 32 bits of each register's data are sent. The cast to uint
                        // fails for larger values.
                        fpgaIo.WriteRegisters(registers[i].Address, (uint)registers[i].Data);
                    }
                }
            };
            DoFpgaRegisterIo(operation);
        }

        #region Unused methods required by base class

        /// <inheritdoc/>
        protected override byte[] GetReadCommandBytes(IRegister reg)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected override byte[] GetWriteCommandBytes(IRegister reg)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Wraps an FPGA register operation in the appropriate locking semantics and eveal connector resolution,
        /// if required.
        /// </summary>
        /// <param name="operation">The operation to perform as an <see cref="Action"/>.</param>
        private void DoFpgaRegisterIo(Action operation)
        {
            IEvalConnector connector = null;
            // The controller is resolved again on every call. Only the IO object is cached between
            // calls.
            var fpgaController = Parent.ResolveController(null, out connector);
            fpgaController.Lock(1000);
            try
            {
                // The IO object is created lazily under the lock, so the first caller builds it
                // and later callers reuse it.
                if (fpgaIo == null)
                {
                    // first time
                    if(!fpgaController.TryGetInterface<IFpga>(out var fpga))
                    {
                        throw new InvalidOperationException("Could not retrieve an IFpga interface!");
                    }

                    // The false argument turns off the unified protocol for this IO object.
                    fpgaIo = new HadFx3FpgaRegisterIo(fpga, false);    // don't use unified protocol
                }

                // The operation runs while the controller is locked. It is released in the finally
                // block even if the operation throws.
                operation();
            }
            finally
            {
                fpgaController.Unlock();
            }
        }
    }
}
