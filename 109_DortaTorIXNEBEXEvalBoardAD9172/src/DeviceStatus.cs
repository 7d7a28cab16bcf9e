/*
 * Carries a snapshot of device configuration, trigger state and sync state for display, along with
 * a status message that can accompany it.
 */
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    /// <summary>
    /// A property bag with no checks between fields, so consistency such as IsDualLink against
    /// IsDualLinkSelectable rests on whoever fills it.
    /// </summary>
    public class DeviceStatusViewModel
    {
        public string JESD204Params { get; set; }
        public List<EvalBoardJesd204ModeParams> CurrentDacParmas { get; set; }
        public int CurrentDacModeId { get; set; }
        public bool IsDualLinkSelectable { get; set; }
        public bool IsDualLink { get; set; }
        public bool IsDac0Enabled { get; set; }
        public bool IsDac1Enabled { get; set; }
        public int NumActiveChansPerLink { get; set; }
        public bool IsComplexRealSelectable { get; set; }
        public bool IsComplex { get; set; }
        public int Subclass { get; set; }
        public TriggerOutMode TriggerOutMode { get; set; }
        public TriggerInMode TriggerInMode { get; set; }
        public TriggerInStatus TriggerInStatus { get; set; }
        public TriggerInPolarity TriggerInPolarity { get; set; }
        public bool TriggerInIsTriggered { get; set; }
        public SyncState SyncState0 { get; set; }
        public SyncState SyncState1 { get; set; }
    }
    /// <summary>
    /// Pairs a text message with a DeviceStatusViewModel; either one may be left null.
    /// </summary>
    internal class DownloadStatus
    {
        public string Message { get; set; }
        public DeviceStatusViewModel DeviceStatusVM { get; set; }
    }
}
