/*
 * Defines one named check of a jagged TData[][] vector against IJesd204Params, where Validate
 * returns a bool and Name and Message supply text.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public interface IValidatonItem<TData>
    {
        string Name { get; }

        string Message { get; }

        bool Validate(TData[][] vector, IJesd204Params jesd204Params);
    }
}
