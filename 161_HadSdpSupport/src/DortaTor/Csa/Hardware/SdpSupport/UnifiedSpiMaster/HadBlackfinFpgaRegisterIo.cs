using System.Linq;

using DortaTor.Csa.Hardware.UnifiedSpiMaster;
using DortaTor.Csa.Numerics;

using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// 16 bit register access for Blackfin-based boards (ADS7V1, ADS7V2, SDPH1) over the FPGA
    /// control port. Each register takes one 32-bit control word: the address in the upper 16 bits
    /// and the data in the lower 16; a read sets the top bit, so reading 0x014A sends 0x814A0000.
    /// </summary>
    public class HadBlackfinFpgaRegisterIo : FpgaRegisterIoBase
    {
        private const uint ReadFlag = 0x80000000;

        public HadBlackfinFpgaRegisterIo(IFpga sdpFpga) : base(16, 16)
        {
            sdpFpga.AssertNotNull(nameof(sdpFpga));
            this.SdpFpga = sdpFpga;

            // 16 bit registers need 32-bit control words (16 address + 16 data bits).
            this.SdpFpga.ControlWordSize = 32;
        }

        protected IFpga SdpFpga { get; }

        protected override void DoWriteRegisters(int[] addresses, uint[] data)
        {
            var words = addresses.Select((a, i) => ((uint)a << 16) | (data[i] & 0xFFFF)).ToArray(addresses.Length);
            var readData = new uint[0];
            this.SdpFpga.fpgaControl(words, 0, ref readData);
        }

        protected override uint[] DoReadRegisters(int[] addresses)
        {
            var words = addresses.Select(a => ReadFlag | ((uint)a << 16)).ToArray(addresses.Length);
            var readData = new uint[addresses.Length];
            this.SdpFpga.fpgaControl(words, addresses.Length, ref readData);
            return readData.Select(d => d & 0xFFFF).ToArray(addresses.Length);
        }
    }
}
