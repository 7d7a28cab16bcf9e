/*
 * Checks a link count and the lane count L against each other. It returns false with a message at
 * the first failed check, and true with an empty message otherwise.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    /// <summary>
    /// Checks if the available links can support the desired jesd204 settings.
    /// </summary>
    public class Jesd204LinkValidator : IJesd204LinkValidator
    {
        public bool IsValid(int numLinks, IJesd204Params jesd204Params, out string msg)
        {
            msg = string.Empty;

            if (numLinks < 1 || numLinks > 2)
            {
                msg = "Number of links can only be 1 or 2.";
                return false;
            }

            // 8 / numLinks is integer division. One link allows L from 1 to 8; two links allow 1
            // to 4.
            if ((jesd204Params.L < 1) || (jesd204Params.L > (8 / numLinks)))
            {
                msg = "Invalid jesd204 param 'L' for. (L cannot be greater than 8/numLinks)";
                return false;
            }

            return true;
        }
    }
}
