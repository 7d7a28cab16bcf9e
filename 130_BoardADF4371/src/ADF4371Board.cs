/*
 * Defines a board type that adds nothing to BoardBase and only passes the chip factory to its
 * constructor.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.ADF4371
{
	public class ADF4371Board : BoardBase
	{
		public ADF4371Board(IChipFactory chipFactory) : base(chipFactory)
		{
		}
	}
}
