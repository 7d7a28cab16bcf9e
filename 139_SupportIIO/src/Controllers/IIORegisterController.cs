/*
 * Reads and writes registers of an IIO chip one byte at a time, running a separate handler
 * transaction for each byte at consecutive addresses. A register 16 bits wide at address 0x10
 * touches 0x10 and then 0x11. The device comes from the grandparent chip and may be null if that
 * is not an IIOCaptureChip. The command-byte hooks of the base class are not implemented, because
 * all traffic goes through the handlers.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport;
using Hardware.IIOSupport.InfoClasses;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Chips;
using System;
using System.Linq;
using System.Numerics;

namespace Support.IIO.Controllers
{
    public class IIORegisterController : RegisterControllerBase
    {
        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            // A single handler is looked up once and reconfigured for every byte of every
            // register.
            var handler = this.Parent.LookupHandler(SupportedIIOHandlers.ReadRegister);
            var device = (this.Parent.Parent as IIOCaptureChip)?.DeviceInfo;

            return registers.Select(reg =>
            {
                BigInteger val = 0;
                // Width / 8 truncates, so a 12-bit register reads only one byte, and a width below
                // 8 runs no iterations and yields 0.
                for (int i = 0; i < reg.Width / 8; i++)
                {
                    handler.TryConfigure<ReadRegisterHandler>(h => h.Device = device,
                                                                h => h.RegisterAddress = Convert.ToUInt32(reg.Address + i));
                    // Only reads are marked silent; the write path leaves the handler's setting as
                    // it is.
                    handler.IsSilent = true;
                    TransactionManager.ExecuteTransaction(handler);
                    handler.TryThrow();

                    // Bytes are packed little-endian, e.g. bytes 0x34 at Address and 0x12 at
                    // Address+1 give 0x1234.
                    val |= new BigInteger((uint)handler.GetResult()) << (8 * i);
                }
                return val;
            }).ToArray();
        }

        public override void WriteRegisters(params IRegister[] registers)
        {
            var handler = this.Parent.LookupHandler(SupportedIIOHandlers.WriteRegister);
            var device = (this.Parent.Parent as IIOCaptureChip)?.DeviceInfo;

            foreach (var register in registers)
            {
                // With integer division, any bits beyond the last whole byte are never written,
                // and a width below 8 writes nothing.
                for (int i = 0; i < register.Width / 8; i++)
                {
                    // Extracts byte i of the register data, e.g. Data 0x1234 with i = 1 shifts
                    // right by 8 and masks 0xFF to give 0x12.
                    var data = (uint)((register.Data >> (8 * i)) & 255);

                    handler.TryConfigure<WriteRegisterHandler>(h => h.Device = device,
                                                                h => h.WriteValue = data,
                                                                h => h.RegisterAddress = Convert.ToUInt32(register.Address + i));
                    TransactionManager.ExecuteTransaction(handler);
                    handler.TryThrow();
                }
            }
        }

        /// <summary>
        /// This controller overrides ReadRegisters and WriteRegisters to use IIO handlers, so this
        /// raw command-byte hook and the two below throw NotSupportedException if called.
        /// </summary>
        protected override byte[] GetReadCommandBytes(IRegister reg)
        {
            throw new NotSupportedException();
        }

        protected override byte[] GetWriteCommandBytes(IRegister reg)
        {
            throw new NotSupportedException();
        }

        protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
        {
            throw new NotSupportedException();
        }
    }
}
