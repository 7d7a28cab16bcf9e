/*
 * Declares a shared Reset for controllers, and ISignalMap, which sets and returns an int map
 * location.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public interface IController
    {
        void Reset();
    }

    public interface ISignalMap
    {
        void SetMapLocation(int loc);

        int GetMapLocation();
    }
}
