/*
 * Data-line widths for a phase; Undefined sits at Int32.MaxValue, far from the 0 to 3 of the rest.
 */
using System;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
	public enum WireMode
	{
		FourWire,
		ThreeWire,
		QuadSDIO,
		OctalSDIO,
		Undefined = Int32.MaxValue
	}
}
