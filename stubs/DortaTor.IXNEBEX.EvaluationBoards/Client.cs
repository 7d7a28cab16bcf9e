// Plain stand-in for DortaTor.IXNEBEX.EvaluationBoards.Client (the Evaluation Board Service's client):
// the boards that the service has attached. The service is not reached here: no board is attached unless
// the appSetting "AttachedEvalBoard" names a part number; that board is a plain SPI register memory (see
// EvalBoardReference).
using System;
using System.Collections.Generic;
using System.Configuration;

namespace DortaTor.IXNEBEX.EvaluationBoards
{
    public class Client
    {
        private static readonly List<EvalBoardReference> attached = new List<EvalBoardReference>();

        static Client()
        {
            string partNumber = ConfigurationManager.AppSettings["AttachedEvalBoard"];
            if (!string.IsNullOrEmpty(partNumber))
            {
                attached.Add(new EvalBoardReference("usb#vid_0456&pid_7024#" + partNumber, partNumber));
            }
        }

        /// <summary>
        /// Raised with the new list when a board is attached or removed.
        /// </summary>
        public event Action<EvalBoardReference[]> AttachedBoardsChanged;

        public EvalBoardReference[] AttachedBoards
        {
            get
            {
                lock (attached)
                {
                    return attached.ToArray();
                }
            }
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
