using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.AD9739A
{
    public class RevE : DortaTor.IXNEBEX.Interfaces.IEvalBoardInterface
    {
        private Interfaces.IHardwareDevice ixnebex_device;

        public RevE(Interfaces.IHardwareDevice device)
        {
            this.ixnebex_device = device;
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[]{"IXNEBEX2","IXNEBEX3","ADS7-V2"}; }
        }

        public override string FriendlyName
        {
            get { return "AD9739A Evaluation Board Interface"; }
        }

        public override IXNEBEX.Interfaces.EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            bool adpEnabled = false;
            System.Collections.Generic.List<Interfaces.EvalBoardRef> temp = new List<Interfaces.EvalBoardRef>();

            // Only ADS7 generators need the adapter scan; any other compatible generator counts as
            // adapter-enabled.
            if (this.ixnebex_device.FriendlyName.Contains("ADS7") == true)
            {
                //For ADS7 boards, there may be up to 2 units (interfaces), each of which may have up to 1 eval board connected.
                //The initial part of the device string looks like
                //ADS7\Unit0\USB\VID_0456&PID_7024\47SA7Y0170\0000
                //or ADS7\Unit1\USB\VID_0456&PID_7024\47SA7Y0170\0002.
                string adsTest = (this.ixnebex_device.FriendlyName + "\\Unit" + this.ixnebex_device.DeviceIndex.ToString() + "\\").ToUpper();

                foreach (string device in devicePaths)
                {
                    // Both sides are uppercased, so the prefix match ignores case.
                    if (device.ToUpper().StartsWith(adsTest) == true)
                    {
                        string details = device.Substring(adsTest.Length).ToUpper();

                        if (details.Contains("AD-DAC-FMC-ADP") == true)
                        {
                            // One adapter entry anywhere on this unit enables the plain-name
                            // matches for every path below.
                            adpEnabled = true;
                        }
                    }
                }
            }
            else
            {
                adpEnabled = true;
            }
            {
                // In a regular C# literal "\\" is one backslash, so this matches paths where
                // the separators after USB and after the product ID are single.
                string dacSubstring = "USB\\VID_0456&PID_7024\\".ToUpper();
                foreach (string device in devicePaths)
                {
                    //Locate strings that start with the USB vendor and product ID of the board
                    if (device.ToUpper().StartsWith(dacSubstring) == true)
                    {
                        //if so, extract detailed info about the composite device
                        string details = device.Substring(dacSubstring.Length).ToUpper();

                        // Branch order matters. "AD9739A-FMC" contains "AD9739A", so while
                        // adpEnabled is true an FMC board matches the plain check first. The FMC
                        // branches are reached only when adpEnabled is false, so on ADS7 without
                        // the adapter only "-FMC" names are reported.
                        if (details.Contains("AD9739A") == true && adpEnabled != false)
                        {
                            //Then this line represents Evaluation Board
                            temp.Add(new Interfaces.EvalBoardRef(this.ixnebex_device, device, "AD9739A"));
                        }
                        else if (details.Contains("AD9737A") == true && adpEnabled != false)
                        {
                            //Then this line represents Evaluation Board
                            temp.Add(new Interfaces.EvalBoardRef(this.ixnebex_device, device, "AD9737A"));
                        }
                        else if (details.Contains("AD9739A-FMC") == true)
                        {
                            //Then this line represents Evaluation Board
                            temp.Add(new Interfaces.EvalBoardRef(this.ixnebex_device, device, "AD9739A"));
                        }
                        else if (details.Contains("AD9737A-FMC") == true)
                        {
                            //Then this line represents Evaluation Board
                            temp.Add(new Interfaces.EvalBoardRef(this.ixnebex_device, device, "AD9737A"));
                        }
                    }
                }
                // Returns an empty array, never null, when nothing matches.
                return (temp.ToArray());
            }
        }

        public override IXNEBEX.Interfaces.EvalBoardRef UnconnectedEvalBoard
        {
            // Placeholder with an empty device path; the leading "*" marks it as not connected.
            get { return new Interfaces.EvalBoardRef(this.ixnebex_device, "", "*AD9739A"); }
        }

        
        public override Interfaces.IEvalBoardDevice GenerateUI(Interfaces.EvalBoardRef eval_brd, UI.IndividualUnitControl parent_control)
        {
            Interfaces.IEvalBoardDevice temp;

            temp = new GenericUserInterface(eval_brd.IXNEBEX, parent_control, eval_brd.DisplayName);
            // The panel starts disabled; enabling it is left to the caller.
            temp.Enabled = false;
            return (temp);
        }
        
    }
}
