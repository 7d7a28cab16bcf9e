using System;
using System.Numerics;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using sdpApi1.Peripherals;

namespace Chip.AD7616.SdpSupport
{
    /// <summary>
    /// SDP Register Controller class for AD7616
    /// </summary>
    public class AD7616RegisterController : RegisterControllerBase
    {
        /// <summary>
        /// Implements an API to read multiple registers from the related evaluation system.
        /// </summary>
        /// <param name="registers">The registers of interest.</param>
        /// <returns>
        /// The resulting byte streams.
        /// </returns>
        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            // Initialize the result arrays.
            var tempBytes = new UInt16[0];
            // If a read fails partway, the exception is logged below and passed on to the caller.
            var results = new BigInteger[registers.Length];
            var index = 0;

            // Resolve the communication controller.
            IEvalConnector connector;
            // The same controller is locked for the whole batch, so every address in the batch is
            // written and read without interleaving.
            var ctrl = Parent.ResolveController(null, out connector);

            // Lock the control to execute the transaction.
            ctrl.Lock(1000);

            // Any failure inside this block is written to the console and then passed on to the
            // caller.
            try
            {
                // Acquire an async parallel interface.
                var parInterface = GetAsyncParallel(connector, ctrl);

                // Perform the register transactions.
                foreach (var reg in registers)
                {
                    // Convert the address to a BigInteger and apply the correct offset to fit within a 16 bit write.
                    parInterface.write(new UInt16[] { (UInt16)(reg.Address << 9) }, 0);

                    // Read the data.
                    parInterface.read(1, ref tempBytes, 0);

                    // Convert the byte array to a BigInteger.
                    results[index] = new BigInteger(tempBytes[0] & 0x1ff);
                    // The index moves only after a successful read, so the filled entries always
                    // match the first registers in order.
                    index++;
                }
            }
            catch (Exception exc)
            {
                // The exception is logged here and passed on, so callers can tell a failed read
                // from a register whose value is zero.
                Console.WriteLine(exc.ToString());
                throw;
            }
            finally
            {
                // Unlock the communication controller.
                ctrl.Unlock();
            }

            // An empty register list returns an empty array, but the controller is still locked
            // and unlocked.
            return results;
        }

        /// <summary>
        /// Implements an API to write a BigInteger to registers on the related evaluation system.
        /// </summary>
        /// <param name="registers">The registers of interest.</param>
        public override void WriteRegisters(params IRegister[] registers)
        {
            // Resolve the communication controller.
            IEvalConnector connector;
            var ctrl = Parent.ResolveController(null, out connector);

            // One 16-bit word is built per register before the lock is taken, so the lock covers
            // only the single bulk write.
            var tempBytes = new UInt16[registers.Length];

            // Each word holds the address in bits 9 and up, the data masked to 9 bits, and bit 15
            // set to mark a write. For example, address 0x03 with data 0x0AB gives 0x8000 | 0x0600
            // | 0x0AB = 0x86AB.
            var i = 0;
            // Data above 9 bits is dropped by the mask rather than rejected.
            foreach (var reg in registers)
            {
                // Format the transaction to the correct form. The shift is required for proper transactions.
                tempBytes[i++] = (UInt16)(((BigInteger)(reg.Address << 9) | reg.Data & 0x1ff) | 0x8000);
            }

            // Lock the control to execute the transaction.
            ctrl.Lock(1000);

            // Write failures are not caught here and reach the caller, but the controller is
            // still unlocked first.
            try
            {
                // Acquire an async parallel interface.
                var parInterface = GetAsyncParallel(connector, ctrl);

                // Write the transactions.
                parInterface.write(tempBytes, 0);
            }
            finally
            {
                // Unlock the communication controller.
                ctrl.Unlock();
            }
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
        /// Gets the async parallel interface.
        /// </summary>
        /// <param name="tgtConnector">The target connector.</param>
        /// <param name="ctrl">The control.</param>
        /// <returns>
        /// The interface.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Could not retrieve an IAsyncParallel interface!</exception>
        private IAsyncParallel GetAsyncParallel(IEvalConnector tgtConnector, IController ctrl)
        {
            // This interface is fetched from the controller on every call, and the settings below
            // are applied each time.
            IAsyncParallel parInterface;
            // The caller holds the controller lock before this runs, so the interface is
            // configured while no other transaction can use it.
            if (!ctrl.TryGetInterface(out parInterface))
            {
                throw new InvalidOperationException("Could not retrieve an IAsyncParallel interface!");
            }

            // Configure the interface.
            parInterface.wrRdPulseWidth = 60;
            // These timing values apply only to register access and are separate from the capture
            // parameters array.
            parInterface.tCnvWait = 500;
            // Register access always uses two channels, no matter how many channels the capture is
            // set to.
            parInterface.nChannels = 2;
            parInterface.intEnable = false;
            parInterface.frequency = 1000000;
            parInterface.csPulseWidth = 100;
            parInterface.cnvstWidth = 50;
            parInterface.cnvstPol = true;
            // The convert pulse is disabled, so register reads and writes start no conversions.
            parInterface.cnvstEnable = false;
            parInterface.addressIncr = 1;
            return parInterface;
        }
    }
}
