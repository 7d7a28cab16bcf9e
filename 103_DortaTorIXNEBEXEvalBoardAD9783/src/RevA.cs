/*
 * Reports an AD9783-DUAL board from a per-user settings file rather than a hardware scan. Its UI
 * is built like EvalBoardInterface's, but with the UserInterface flag set to true.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9783
{
    public class RevA : IEvalBoardInterface
    {
        private IHardwareDevice ixnebex_device;

        public RevA(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2"}; }
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                // RevA always thinks its attached if it's enabled
                try
                {
                    // The path is under the current user's local application data folder. A
                    // missing file throws, and the empty catch absorbs it.
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Analog\AD9783.ini"))
                    {
                        // The comparison is exact and case-sensitive, so a first line of "True"
                        // gives no board. An empty file reads as null and also gives none.
                        if (sr.ReadLine() == "true")
                            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, "", "AD9783-DUAL") };
                    }
                }
                catch { }
                // Reached when the first line isn't "true" or when any read error occurred.
                return new EvalBoardRef[0];
            }
        }

        public override string FriendlyName
        {
            get
            {
                return "AD9783-DUAL Evaluation Board Interface";
            }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            IEvalBoardDevice ebd = new AD9783.UserInterface(eval_brd.IXNEBEX,eval_brd.resourceName,true);
            ebd.Enabled = false;
            return ebd;
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            get { return new EvalBoardRef(ixnebex_device, "", "AD9783-DUAL"); }
        }
    }
}
