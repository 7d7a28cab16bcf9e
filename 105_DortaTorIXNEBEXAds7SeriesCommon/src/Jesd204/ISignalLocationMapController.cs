/*
 * Maps string signal names, such as the Signals constants, to integer port numbers, and reads them
 * back.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface ISignalLocationMapController : IController
    {
        void SetSignalMapping(string signalName, int lAPort);

        int GetSignalMapping(string signalName);
    }
}
