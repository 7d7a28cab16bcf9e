// Plain stand-in for DortaTor.IXNEBEX.EvaluationBoards.Client (the Evaluation Board Service's client):
// the boards that the service has attached. The service is not reached here, so none is attached and
// the list never changes.
using System;

namespace DortaTor.IXNEBEX.EvaluationBoards
{
    public class Client
    {
        /// <summary>
        /// Raised with the new list when a board is attached or removed.
        /// </summary>
        public event Action<EvalBoardReference[]> AttachedBoardsChanged;

        public EvalBoardReference[] AttachedBoards
        {
            get { return new EvalBoardReference[0]; }
        }

        /// <summary>
        /// Releases the connection to the service.
        /// </summary>
        public void Unload()
        {
            this.AttachedBoardsChanged = null;
        }
    }
}
