namespace Hardware.IIOSupport.ControllerBoard
{
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Chips;

    /// <summary>
    /// Generic Controller Board for a device with IIO
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Boards.ControllerBoardBase" />
    public class GenericIIOControllerBoard : ControllerBoardBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericIIOControllerBoard" /> class.
        /// </summary>
        /// <param name="chipFactory">The chip factory.</param>
        public GenericIIOControllerBoard(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }
}
