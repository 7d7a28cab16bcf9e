/*
 * Builds the FX3 register and memory I/O objects around the single CSA_USB passed to the
 * constructor, so their lock(usb) sections serialize against each other. The memory object
 * receives a register object, which it uses to set DDR start addresses.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105
{
    public class Ads7SeriesIoFactoryFX3 : IAds7SeriesIoFactory
    {
        private CSA_USB csaUsb;

        public Ads7SeriesIoFactoryFX3(CSA_USB csaUsb)
        {
            this.csaUsb = csaUsb;
        }

        public Ads7FpgaRegIo CreateRegIo(uint baseAddress)
        {
            return new Ads7FpgaRegIoFX3(csaUsb, baseAddress);
        }

        public IAds7FpgaMemIo CreateMemIo(Ads7FpgaRegIo regIo, int dimNum)
        {
            return new Ads7FpgaMemIoFX3( regIo, csaUsb, dimNum);
        }
    }
}
