using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// 8 bit HSDAC FPGA register access of the SDP-H1 board over its SPI port.
    /// </summary>
    public class HsdacSdpH1FpgaRegisterIo : HsdacSpiFpgaRegisterIoBase
    {
        public HsdacSdpH1FpgaRegisterIo(ISpi spi) : base(spi)
        {
        }
    }
}
