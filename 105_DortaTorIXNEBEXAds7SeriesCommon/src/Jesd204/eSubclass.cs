/*
 * Lists the three JESD204 subclass choices, numbered 0 to 2.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public enum eSubclass { Subclass0, Subclass1, Subclass2 }
}
