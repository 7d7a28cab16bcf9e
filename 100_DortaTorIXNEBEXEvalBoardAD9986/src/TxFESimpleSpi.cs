/*
 * Runs SPI reads and writes through the controller's registers. Each transaction writes the active
 * device index, then writes a fixed setup block at offsets from 0x11220000, then writes the SPI
 * register address and any data to offset 0x22a, and ends with a write to 0x22b. activeDevice is
 * shared by every call, so a SetActiveDevice call redirects all later transactions. InitSpiMaster
 * writes SPI register 0 twice with a 50 ms pause between the writes.
 */
using System.Threading;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using Interfaces;

	public class TxFESimpleSpi : ITxFESimpleSpi
	{
        private IControllerDevice ixnebexDevice;
        /// <summary>
        /// Starts at 0 and is written to 0x800201 before each transaction.
        /// </summary>
        private uint activeDevice;

		public TxFESimpleSpi(IControllerDevice ixnebexDevice)
		{
            this.ixnebexDevice = ixnebexDevice;
            this.activeDevice = 0;
		}

        /// <summary>
        /// Write the musashi init to TXFE 
        /// </summary>
        public void InitSpiMaster()
        {
            WriteSpiReg(0x0, 0x81);
            // Blocks the calling thread for 50 ms between the two writes.
            Thread.Sleep(50);
            WriteSpiReg(0x0, 0x18);
        }

        public void SetActiveDevice(uint spiDeviceIdx)
        {
            activeDevice = spiDeviceIdx;
        }

		/// <summary>
		/// Reads the SPI reg.
		/// </summary>
		/// <param name="reg">The reg.</param>
		public uint ReadSpiReg( uint reg )
		{
            uint frbase = 0x11220000;

            // The index is written again on every call, so a change takes effect on the next
            // transaction.
            ixnebexDevice.WriteRegister(0x800201, activeDevice);
            ixnebexDevice.WriteRegister(frbase + 0x220, 0x140 );
            ixnebexDevice.WriteRegister(frbase + 0x221, 0x01 );
            ixnebexDevice.WriteRegister(frbase + 0x222, 0x00 );
            ixnebexDevice.WriteRegister(frbase + 0x223, 0x01 );
            ixnebexDevice.WriteRegister(frbase + 0x224, 0x08 );
            ixnebexDevice.WriteRegister(frbase + 0x225, 0x020 );
            ixnebexDevice.WriteRegister(frbase + 0x226, 0x00 );
            ixnebexDevice.WriteRegister(frbase + 0x227, 0x02 );
            ixnebexDevice.WriteRegister(frbase + 0x228, 0x10 );
            ixnebexDevice.WriteRegister(frbase + 0x229, 0x02 );
            // The address is ORed with 0x8000: reg 0x12 is sent as 0x8012.
            ixnebexDevice.WriteRegister(frbase + 0x22a, 0x08000 | reg ) ;
            // The write to 0x22b comes last, after all setup writes.
            ixnebexDevice.WriteRegister(frbase + 0x22b, 0x01 ) ;

            // Returns bits 8–15, so the result is 0–255. For example, 0x1234AB00 masked to 0xAB00
            // and shifted gives 0xAB.
            return (ixnebexDevice.ReadRegister(frbase + 0x201) & 0x0ff00) >> 8;
        }

		#region ITxFESimpleSpi Members
		/// <summary>
		/// Writes the SPI reg.
		/// </summary>
		/// <param name="reg">The reg.</param>
		/// <param name="val">The val.</param>
		public void WriteSpiReg( uint reg, uint val )
		{
            uint frbase = 0x11220000;

            ixnebexDevice.WriteRegister(0x800201, activeDevice);
            ixnebexDevice.WriteRegister(frbase + 0x220, 0x140 );
            ixnebexDevice.WriteRegister(frbase + 0x221, 0x01 );
            ixnebexDevice.WriteRegister(frbase + 0x222, 0x00 );
            ixnebexDevice.WriteRegister(frbase + 0x223, 0x01 );
            ixnebexDevice.WriteRegister(frbase + 0x224, 0x08 );
            // Offsets 0x225, 0x227, 0x228 and 0x229 take different values here than in ReadSpiReg.
            ixnebexDevice.WriteRegister(frbase + 0x225, 0x018 );
            ixnebexDevice.WriteRegister(frbase + 0x226, 0x00 );
            ixnebexDevice.WriteRegister(frbase + 0x227, 0x03 );
            ixnebexDevice.WriteRegister(frbase + 0x228, 0x18 );
            ixnebexDevice.WriteRegister(frbase + 0x229, 0x00 );
            ixnebexDevice.WriteRegister(frbase + 0x22a, reg ) ;
            // The value shifted left by 8 follows the address into the same register. Reg 0x05
            // with val 0x3C writes 0x05, then 0x3C00. Bits above 23 of val are lost in the shift.
            ixnebexDevice.WriteRegister(frbase + 0x22a, val << 8) ;
            ixnebexDevice.WriteRegister(frbase + 0x22b, 0x01 ) ;
		}
		#endregion
	}
}
