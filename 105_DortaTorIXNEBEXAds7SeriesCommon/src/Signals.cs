/*
 * String constants for signal names; because they are const, their values are copied into callers
 * at compile time.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public static class Signals
    {
        public const string SYNC0 = "SYNC0";
        public const string SYNC1 = "SYNC1";
        public const string SYSREF = "SYSREF";
    }
}
