/*
 * Defines the parts the Rx and Tx subsystem controllers are built from: PLL selection,
 * signal-to-port mapping, per-link and per-lane control, a check of link counts against JESD204
 * parameters, the parameter set itself, and mode flags. A link groups lanes through
 * SetActiveLanes; in the Tx implementation each of numLinks links gets 8 / numLinks consecutive
 * lanes, so 2 links take lanes 0–3 and 4–7.
 */
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public interface IPllSubSystemController
    {
        QPllController QPll { get; }
        CPllController CPll { get; }
        PllController GetRequiredPll(int refClockNum);        
        PllController SelectPll(double serialLineRate);         
    }

    public interface ISignalLocationMapController
    {
        void SetSignalMapping(string signalName, int LAPort);
        int GetSignalMapping(string signalName);
    }

    public interface IJesd204LinkController : IController
    {
        int LinkNumber { get; }
        void SetActiveLanes(List<IJesd204LaneController> lanes);
        List<IJesd204LaneController> GetActiveLanes();        
        SyncState SyncState { get; }
        bool IsEnabled { get; }
    }

    public interface IJesd204LaneController : IController
    {
        uint LogicalLaneNum { get; }
        uint PhysicalLaneNum { get; set; }
        bool IsInverted { get; set; }
        string Direction { get; }
    }

    public interface IJesd204LinkValidator
    {
        /// <summary>
        /// Returns false, with a message in msg, when numLinks does not fit the given parameters;
        /// the Tx controller throws ArgumentException on false.
        /// </summary>
        bool IsValid(int numLinks, IJesd204Params jesd204Params, out string msg);
    }

    public interface IJesd204Params
    {
        byte SubClass { get; set; }
        byte MFrames { get; set; }
        byte L { get; set; }
        byte F { get; set; }
        byte K { get; set; }
        bool Scrambling { get; set; }
        byte N { get; set; }
        byte Np { get; set; }
        byte DId { get; set; }
        byte BId { get; set; }
        byte M { get; set; }
        byte CS { get; set; }
        byte S { get; set; }
        bool HD { get; set; }
        byte CF { get; set; }
    }

    public interface IJesd204ModeController : IController
    {
        eSubclass Subclass { get; set; }
        bool EnableSysRefSourcing { get; set; }
        bool EnableSyncSourcing { get; set; }
        bool RequireSysrefToGainSync { get; set; }
        bool ConfigChecksumSelection { get; set; }
        bool SysrefAlways { get; set; }
        bool SupportLaneSync { get; set; }
        bool DisableErrorReporting { get; set; }
    }

    public interface IJesd204PlayContoller
    {
        void Start();
        void Stop();
    }

    /// <summary>
    /// The Tx controller's PRBSMode property writes these values as a byte to the PRBS register,
    /// where Off is 0.
    /// </summary>
    public enum PRBSMode
    {
        Off = 0,
        PRBS7 = 1,
        PRBS15 = 2,
        PRBS23 = 3,
        PRBS31 = 4
    }
}
