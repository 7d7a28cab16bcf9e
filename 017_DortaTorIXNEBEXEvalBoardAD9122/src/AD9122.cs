/*
 * Detects AD9122-family evaluation boards among attached device strings and builds their user
 * interface. GetAttachedEvalBoards turns matching resource strings into EvalBoardRef entries bound
 * to the shared controller device. GenerateUI later chooses the 72-pin interface variant from each
 * entry's display name.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9122
{
    #region Using Directives
    using System.Collections.Generic;
    using System.Linq;

    using Csa;

    using Interfaces;

    using UI;
    #endregion

    public class AD9122 : IEvalBoardInterface
    {
        #region Variables

        /// <summary>
        /// Controller device handed to every EvalBoardRef this class creates, including the
        /// unconnected placeholder.
        /// </summary>
        private readonly IControllerDevice ixnebexDevice;

        #endregion

        public AD9122(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators => new[] { "IXNEBEX3", "SDPH1", "ADS7-V2" };

        public string FriendlyName => "AD9122 Evaluation Board Interface";

        public EvalBoardRef UnconnectedEvalBoard => new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9122 RevA");

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> result = new List<EvalBoardRef>();

            // Only the first resource in this group that names a known part is added, because the
            // break ends the loop; resources naming none of the parts are skipped and the search
            // continues.
            foreach (string resource in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                // Checked before the plain AD9122 test because this text also contains AD9122;
                // reversing the order would report the CMOS board as AD9122 instead of AD9125.
                if (resource.Contains("AD9122 CMOS Evaluation Board", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9125"));
                    break;
                }
                if (resource.Contains("AD9122", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9122"));
                    break;
                }
                if (resource.Contains("AD9121", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9121"));
                    break;
                }
                if (resource.Contains("AD9120", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9120"));
                    break;
                }
                if (resource.Contains("AD9125", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9125"));
                    break;
                }
                if (resource.Contains("AD9124", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9124"));
                    break;
                }
                if (resource.Contains("AD9123", true))
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9123"));
                    break;
                }
            }

            // Unlike the group above, every resource with this identifier is added, each under the
            // same display name.
            foreach (string resource in attachedDevices.Where(s => s.Contains("VID_0456&PID_7025", true)))
            {
                {
                    result.Add(new EvalBoardRef(ixnebexDevice, resource, displayName: "AD9122 (MSDPD)"));
                }
            }

            return result.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // A board shown as AD9124 gets the flag true, while AD9122 or AD9122 (MSDPD) gets
            // false; only the start of the display name is compared, so the MSDPD suffix does not
            // change the result.
            if (eval_brd.DisplayName.StartsWithOrdinal("AD9125", true)
                || eval_brd.DisplayName.StartsWithOrdinal("AD9124", true)
                || eval_brd.DisplayName.StartsWithOrdinal("AD9123", true)
                )
            {
                return new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.ResourceName, true);
            }
            return new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.ResourceName, false);
        }
    }
}
