using System.Diagnostics.Contracts;

using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.ADGS1412
{
    /// <summary>
    /// Defines an evaluation board class for the ADGS1412.
    /// </summary>
    /// <seealso cref="T:DortaTor.Csa.Evaluation.Boards.BoardBase" />
    public class ADGS1412Board : BoardBase
    {
        /// <summary>Initializes a new instance of the <see cref="ADGS1412Board"></see> class.</summary>
        /// <param name="chipFactory">The chip factory.</param>
        public ADGS1412Board(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }
}
