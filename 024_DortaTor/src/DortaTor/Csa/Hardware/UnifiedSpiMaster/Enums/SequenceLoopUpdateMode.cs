/*
 * Two ways to update loop data, Preloaded or Continuous, held by
 * ISpiSequenceConfiguration.LoopUpdateMode.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
	public enum SequenceLoopUpdateMode
	{
		Preloaded,
		Continuous
	}
}
