using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// 8 bit register access to the HSDAC FPGA map of FX3-based boards (ADS8, ADS9), at the FPGA
    /// map offset 0x08000000.
    /// </summary>
    public class HsdacFx3FpgaRegisterIo : Fx3FpgaRegisterIoBase
    {
        private const uint FpgaMapOffset = 0x08 << 24;

        public HsdacFx3FpgaRegisterIo(IFpga sdpFpga) : base(sdpFpga, 8, FpgaMapOffset)
        {
        }
    }
}
