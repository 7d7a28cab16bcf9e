/*
 * Checks parameters against a link count, returning a bool and passing a message out through msg.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204LinkValidator
    {
        bool IsValid(int numLinks, IJesd204Params jesd204Params, out string msg);
    }
}
