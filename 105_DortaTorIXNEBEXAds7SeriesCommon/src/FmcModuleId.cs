/*
 * Sets JESD204 to 1 and LVDS to 2 explicitly, so reordering the members cannot change their
 * numeric values.
 */
using DortaTor.IXNEBEX.Interfaces;


namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public enum FmcModuleID
    {
        LVDS = 0x02,
        JESD204 = 0x01
    }
}
