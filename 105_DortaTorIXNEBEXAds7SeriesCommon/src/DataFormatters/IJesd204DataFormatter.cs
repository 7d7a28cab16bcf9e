/*
 * Formatter contract whose FormatData returns a plain object that callers must cast; it also
 * exposes a Description string and an IJesd204Params.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public interface IJesd204DataFormatter
    {
        string Description { get; }

        object FormatData();

        IJesd204Params Jesd204Params { get; }
    }
}
