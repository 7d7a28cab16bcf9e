/*
 * Enums for the JESD204 subclass setting and the observed sync signal state.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public enum eSubclass
    {
        Subclass0 = 0,
        Subclass1 = 1,
        Subclass2 = 2
    }

    public enum SyncState
    {
        High,
        Low,
        Toggling,
        Unknown
    }
}
