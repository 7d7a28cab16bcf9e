/*
 * Holds one snapshot of the transmitter's state, filled property by property on the presenter's
 * worker thread and handed to the view to display; it has no behavior of its own.
 */
using DortaTor.HsxEvalPack.Jesd204Lib;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
	/// <summary>
	/// A copy of parameters really used to control the device.
	/// </summary>
	public class DeviceStatusViewModel
	{
		public string JESD204Params { get; set; }
		/// <summary>
		/// Filled with every available mode, not just the current one.
		/// </summary>
		public List<EvalBoardJesd204ModeParams> CurrentDacParmas { get; set; }
		public int CurrentDacModeId { get; set; }
		public bool IsDualLinkSelectable { get; set; }
		public bool IsDualLink { get; set; }
		public bool IsComplexRealSelectable { get; set; }
		public bool IsComplex { get; set; }
		public uint Subclass { get; set; }
		public bool IsRxSkipInit { get; set; }
		public Jesd204SyncState SyncState0 { get; set; }
		public Jesd204SyncState SyncState1 { get; set; }
		public double LaneRate { get; set; }
		public int NumActiveChans { get; set; }
		public string ErrorMsg { get; set; }
		public uint PatternStartAddress { get; set; }
	}
}
