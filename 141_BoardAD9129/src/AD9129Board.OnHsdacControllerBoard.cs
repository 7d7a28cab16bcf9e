/*
 * Board type adding nothing to its base; the constructor only forwards the chip factory.
 */
using DortaTor.Csa.Evaluation.Chips;
using Board.CsaControllers;

namespace Board.AD9129
{
	public class AD9129Board : HsdacControllerBoard
	{
		public AD9129Board(IChipFactory chipFactory) : base(chipFactory)
		{
		}
	}
}
