/*
 * JESD204 link parameters, mostly single bytes (0 to 255), with Scrambling and HD as bools and
 * SubClass as an enum. SetJesd204Params takes another IJesd204Params and GetJesd204Params returns
 * one. The property names parallel the REG_ registers at 0xD0 to 0xDE in
 * FPGARegisterMap.FMC_JESD204.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204Params
    {
        SubclassMode SubClass { get; set; }

        byte MFrames { get; set; }

        byte L { get; set; }

        byte F { get; set; }

        byte K { get; set; }

        bool Scrambling { get; set; }

        byte N { get; set; }

        byte Np { get; set; }

        byte DId { get; set; }

        byte BId { get; set; }

        byte M { get; set; }

        byte CS { get; set; }

        byte S { get; set; }

        bool HD { get; set; }

        byte CF { get; set; }

        void SetJesd204Params(IJesd204Params jesd204Params);

        IJesd204Params GetJesd204Params();
    }
}
