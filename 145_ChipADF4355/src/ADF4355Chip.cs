/*
 * A write-only memory chip built on a register controller with 4-bit addresses and 32-bit
 * registers.
 */
namespace Chip.ADF4355
{
	using DortaTor.Csa.Evaluation.Chips.Standard;

	public sealed class ADF4355Chip : WriteOnlyMemoryChip
	{
		public ADF4355Chip()
			: base(new AdfRegisterController(4, 32))
		{
		}
	}
}
