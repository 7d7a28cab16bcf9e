/*
 * Holds status values for display, including link, subclass, trigger and sync states. It also
 * defines the subclass-and-trigger choices shown in a list.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
	internal class GetStatusViewModel
	{
		public string SLR { get; set; }

		public string SyncStatus { get; set; }

		public bool IsDualLink { get; set; }

		public int Subclass { get; set; }

		public SubclassTriggerOption SubclassTrigger { get; set; }
		
		public TriggerOutMode TriggerOut { get; set; }
		
		public TriggerInStatus TriggerInStatus { get; set; }
		
		public bool TriggerInIsTriggered { get; set; }

		public bool IsAutoPll { get; set; }

		public SyncState SyncState0 { get; set; }

		public SyncState SyncState1 { get; set; }
	}

	public enum SubclassOption
	{
		Subclass0,
		Subclass1
	}

	/// <summary>
	/// Combines a subclass with a trigger mode and polarity. ToString returns Description, which
	/// list controls display.
	/// </summary>
	internal class SubclassTriggerOption
	{
		public string Description { get; set; }

		public SubclassOption Mode { get; set; }

		public TriggerInMode TrigMode { get; set; }

		public TriggerInPolarity TrigPolarity { get; set; }

		public override string ToString()
		{
			return this.Description;
		}
	}
}
