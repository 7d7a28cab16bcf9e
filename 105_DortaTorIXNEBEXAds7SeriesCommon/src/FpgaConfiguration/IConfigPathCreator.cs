/*
 * Turns a configuration string into a path string through its single CreatePath method.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    public interface IConfigPathCreator
    {
        string CreatePath(string config);
    }
}
