using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

/****************************************************
 * 
 * User created class to house the CSA Objects for the AD5767 Board.
 * 
 * ***************************************************/
namespace Board.AD5767
{
	/// <summary>
	/// Board object for the AD5767 evaluation kit; all behaviour comes from BoardBase.
	/// </summary>
	public class AD5767Board : BoardBase
	{
		/// <summary>
		/// The supplied chip factory is passed straight to the base class, which obtains the
		/// board's chips.
		/// </summary>
		public AD5767Board(IChipFactory chipFactory) : base(chipFactory)
		{

		}
	}
}
