// Plain stand-in for the enumerations of the SDP API (sdpApi1.Enum): connectors of a controller
// board, SPI selects and the FX3 GPIF bus modes, with the members that the callers name.
namespace sdpApi1.Enum
{
    public enum SdpConnector
    {
        NONE,
        ANY,
        A,
        B,
        SCA,
        FMC1,
        FMC2,
        DIFFERENTIAL,
        PERIPHERAL
    }

    public enum SpiSel
    {
        DEFAULT
    }

    public enum GpifMode
    {
        ADS8_10BIT_CMOS,
        ADS9_12BIT_CMOS
    }
}
