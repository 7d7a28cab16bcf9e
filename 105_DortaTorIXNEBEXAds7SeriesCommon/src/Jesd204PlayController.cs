/*
 * Stores the register accessor given at construction in a private field of this partial class.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public partial class Jesd204PlayController : IJesd204PlayContoller
    {
        public Jesd204PlayController(Ads7FpgaRegIo jesdRegIo)
        {
            this.jesdRegIo = jesdRegIo;
        }

        Ads7FpgaRegIo jesdRegIo;
    }
}
