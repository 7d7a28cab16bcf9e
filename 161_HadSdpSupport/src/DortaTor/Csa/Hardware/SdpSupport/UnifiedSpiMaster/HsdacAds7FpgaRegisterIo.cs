using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// 8 bit HSDAC FPGA register access of the ADS7 (V1, V2) boards over their SPI port.
    /// </summary>
    public class HsdacAds7FpgaRegisterIo : HsdacSpiFpgaRegisterIoBase
    {
        public HsdacAds7FpgaRegisterIo(ISpi spi) : base(spi)
        {
        }
    }
}
