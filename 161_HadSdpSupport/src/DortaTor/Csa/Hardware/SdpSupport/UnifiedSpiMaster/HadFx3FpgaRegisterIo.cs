using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// 16 bit register access for FX3-based boards (ADS8, ADS9). With the unified protocol the
    /// registers are those of the unified SPI master's map (offset 0x11280000, where its transfer
    /// status is register 0x203); without it, those of the FPGA's own map (offset 0x08000000).
    /// </summary>
    public class HadFx3FpgaRegisterIo : Fx3FpgaRegisterIoBase
    {
        private const uint SpiMapOffset = 0x1128 << 16;
        private const uint FpgaMapOffset = 0x08 << 24;

        public HadFx3FpgaRegisterIo(IFpga sdpFpga) : this(sdpFpga, true)
        {
        }

        public HadFx3FpgaRegisterIo(IFpga sdpFpga, bool useUnifiedProtocol) : base(sdpFpga, 16, useUnifiedProtocol ? SpiMapOffset : FpgaMapOffset)
        {
            this.UseUnifiedProtocol = useUnifiedProtocol;
        }

        public bool UseUnifiedProtocol { get; }
    }
}
