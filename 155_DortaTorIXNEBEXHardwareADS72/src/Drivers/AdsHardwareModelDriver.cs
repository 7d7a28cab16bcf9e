/*
 * Declares the hardware model identifiers and the factory contract for building register and
 * memory I/O, where each memory I/O is built on top of a register I/O.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers
{
    public enum AdsHardwareModel
    {
        Unknown,
        ADS7V1,
        ADS7V2,
        ADS8V1
    }

    public interface IAds7SeriesIoFactory
    {
        IAds7FpgaRegIo CreateRegIo(uint baseAddress);
        IAds7FpgaMemIo CreateMemIo(IAds7FpgaRegIo ddrRegIo, int dimNum);
    }
}
