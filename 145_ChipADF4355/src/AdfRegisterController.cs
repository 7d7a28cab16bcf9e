/*
 * Packs register values into fixed-width words and sends them together as one SPI write
 * transaction, while rejecting any read. On each non-empty write, the SPI write-read handler is
 * looked up from Parent the first time and configured for write-only words of the register width.
 * The access level that results is recorded, and AccessChanged is raised whenever it differs from
 * the previous one. Each register's data is ORed with its masked address and stored little-endian
 * in its own slot of a shared byte buffer.
 */
namespace Chip.ADF4355
{
    using System;
    using System.Numerics;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    
    public class AdfRegisterController : IRegisterController, IDeviceController
    {
        /// <summary>
        /// Has the low addressWidth bits set, so it is 0xF for the default width of 4;
        /// SetupOrCheckMasks recomputes it.
        /// </summary>
        private int addressMask = 0xF;
        private int registerWidth = 32;
        private int addressWidth = 4;

        private IObjectNode parent = null;

        private DeviceControllerAccess access = DeviceControllerAccess.WriteOnly;
        /// <summary>
        /// Resolved by CheckHandler on the first write and reused for every later one.
        /// </summary>
        private ProtocolHandler spiWriter;

        public AdfRegisterController(int addressWidth, int regWidth)
        {
            // The defaults are already 4 and 32, so passing those values changes nothing.
            this.SetupOrCheckMasks(addressWidth, regWidth);
        }
        public AdfRegisterController()
        {
        }

        /// <summary>
        /// Triggered when access changed.
        /// </summary>
        public event EventHandler AccessChanged;

        public DeviceControllerAccess Access
        {
            get
            {
                return this.access;
            }
        }


        public IObjectNode Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                this.parent = value;
            }
        }

        protected ProtocolHandler SpiWriter
        {
            get
            {
                return this.spiWriter;
            }
        }

        protected int AddressMask
        {
            get
            {
                return this.addressMask;
            }
        }

        protected int AddressWidth
        {
            get
            {
                return this.addressWidth;
            }
        }

        protected int RegisterWidth
        {
            get
            {
                return this.registerWidth;
            }
        }

        public BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            throw new NotImplementedException("Register read is not supported for the AdfRegisterController class.");
        }

        public void WriteRegisters(params IRegister[] registers)
        {
            int byteRegWidth = this.registerWidth / 8;

            // A null or empty list returns at once, without looking up the handler or sending
            // anything.
            if ((registers != null) && (registers.Length > 0))
            {
                this.CheckHandler();

                byte[] writeBytes = new byte[registers.Length * byteRegWidth];

                int j = 0;
                foreach (IRegister reg in registers)
                {
                    // Throwing here aborts the whole batch, so registers earlier in the list are
                    // not sent either.
                    if (reg.Width > this.registerWidth)
                    {
                        string err = "Attempted write Reg:{0} at address 0x{1:X}, width {2} not supported by this register controller"
                            .FormatCurrent(reg.Name, reg.Address, reg.Width);
                        throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RegisterWidthNotSupported), err);
                    }

                    // With addressWidth 4 the shift is zero, so Data 0x10 at Address 3 gives 0x13.
                    BigInteger word = ((reg.Data << this.addressWidth - 4) | (reg.Address & this.addressMask));

                    // ToByteArray is little-endian and may add a sign byte. For example,
                    // 0x80000000 yields five bytes, and resizing to four drops the trailing zero,
                    // while shorter arrays are zero-padded.
                    byte[] shiftedAddressData = word.ToByteArray();
                    Array.Resize(ref shiftedAddressData, byteRegWidth);
                    Array.Copy(shiftedAddressData, 0, writeBytes, j, Math.Min(shiftedAddressData.Length, byteRegWidth));
                    j += byteRegWidth;
                }

                // The word count is set on each call, replacing the single word configured in
                // CheckHandler.
                this.spiWriter.TryConfigure<ISpiWriteReadHandler>(
                    (handler) => handler.WriteBytes = writeBytes,
                    (handler) => handler.WriteWordCount = registers.Length
                    );

                TransactionManager.ExecuteTransaction(this.spiWriter);
                this.spiWriter.TryThrow();
            }
        }

        protected void CheckHandler()
        {
            DeviceControllerAccess initAccess = DeviceControllerAccess.None;

            try
            {
                if (this.spiWriter == null)
                {
                    // Parent must be set before the first write, because the handler comes from
                    // its lookup.
                    this.spiWriter = this.Parent.LookupHandler(StandardHandlerId.SpiWriteRead);
                    this.spiWriter.TryConfigure<ISpiWriteReadHandler>(
                        (handler) => handler.BitsPerWriteWord = this.registerWidth,
                        (handler) => handler.BitsPerReadWord = 0,
                        (handler) => handler.ReadWordCount = 0,
                        (handler) => handler.WriteWordCount = 1
                        );
                }

                initAccess = DeviceControllerAccess.WriteOnly;
            }
            finally
            {
                // If the lookup or the configuration throws, initAccess stays None. Access then
                // drops to None and listeners are notified before the exception propagates.
                if (initAccess != this.access)
                {
                    var access = new EventArgs();
                    this.access = initAccess;
                    access.Raise(this, ref this.AccessChanged);
                }
            }
        }

        /// <summary>
        /// Returns true only when either width changed, and then rebuilds the mask.
        /// </summary>
        protected bool SetupOrCheckMasks(int addressWidth, int regWidth)
        {
            if ((this.addressWidth == addressWidth) && (this.registerWidth == regWidth))
            {
                return false;
            }
            else
            {
                this.addressWidth = addressWidth;
                this.registerWidth = regWidth;
                // For example, a width of 5 gives (1 << 5) - 1 = 0x1F.
                this.addressMask = (1 << this.addressWidth) - 1;
                return true;
            }
        }
    }
}
