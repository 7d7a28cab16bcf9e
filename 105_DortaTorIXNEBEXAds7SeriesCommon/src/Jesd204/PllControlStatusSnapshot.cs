/*
 * Carries PLL lock, reference-loss and reference-source values as one snapshot.
 * PllController.GetStatusSnapshot fills every field except the two selection flags from a single
 * register read.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class PllControlStatusSnapshot
    {
        public PllControlStatusSnapshot()
        { }

        public bool IsLock { get; set; }
        public bool IsLockHiStky { get; set; }
        public bool IsLockLoStky { get; set; }
        public bool IsRefLostHiStky { get; set; }
        public bool IsRefLostLoStky { get; set; }
        public bool IsSelectedTx { get; set; }
        public bool IsSelectedRx { get; set; }
        public int RefSource { get; set; }
    }
}
