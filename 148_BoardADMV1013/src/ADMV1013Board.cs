/*
 * Sets up the ADMV1013 evaluation board on the controller board base, passing the chip factory
 * through and registering one boolean virtual parameter that starts false.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace Board.ADMV1013
{
    public class ADMV1013Board : ControllerBoardBase
    {
        bool wasInitialized;

        public ADMV1013Board(IChipFactory chipFactory)
                  : base(chipFactory)
        {
            VirtualParameter<bool> virtualInitializedParam = new VirtualParameter<bool>("InitializedParam", "InitializedParamID", false);
            InternalParameters.Add(virtualInitializedParam);
        }
    }
}
