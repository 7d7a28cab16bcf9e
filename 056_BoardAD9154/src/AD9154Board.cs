using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Chips;


namespace Board.AD9154
{
    /// <summary>
    /// Interface implementation for AD9154 evaluation board firmware device.
    /// </summary>
    public class AD9154Board : ControllerBoardBase
    {
        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public AD9154Board (IChipFactory chipFactory)
            : base (chipFactory) {}

        #endregion

    }
}
