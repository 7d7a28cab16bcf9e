// Plain stand-in for DortaTor.IXNEBEX.EvaluationBoards.Client (the Evaluation Board Service's client):
// the boards that the service has attached. The service is not reached here: no board is attached unless
// the appSetting "AttachedEvalBoard" names a part number, or a test calls Attach; such a board is a plain
// SPI register memory (see EvalBoardReference).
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
                Attach(partNumber);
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
        /// Attaches a board with the given part number to every client of this process (the stand-in's
        /// own way in, for the setting and for tests).
        /// </summary>
        public static EvalBoardReference Attach(string partNumber)
        {
            var board = new EvalBoardReference("usb#vid_0456&pid_ee1f#" + partNumber, partNumber);
            lock (attached)
            {
                attached.Add(board);
            }
            return board;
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
