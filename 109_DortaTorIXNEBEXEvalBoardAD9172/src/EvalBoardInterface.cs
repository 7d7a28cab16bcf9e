/*
 * Presents the AD917x board family to the controller device it is given. It picks out attached
 * boards from device path strings by the controller's path prefix and a model substring. It then
 * builds each board's UI from modes produced by EvalBoardDeviceModesFactory. The display names it
 * hands out are chosen to match that factory's keys.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using System;
using System.Collections.Generic;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
	public class EvalBoardInterface : IEvalBoardInterface
	{
		private IControllerDevice ixnebexDevice;

		public EvalBoardInterface(IControllerDevice ixnebexDevice)
		{
			this.ixnebexDevice = ixnebexDevice;
		}

		public string[] CompatiblePatternGenerators
		{
			get
			{
				return new string[] { "ADS7-V1", "ADS7-V2", "ADS8-V1" };
			}
		}

		public string FriendlyName
		{
			get
			{
				return "AD9172"; 
			}
		}

		public EvalBoardRef UnconnectedEvalBoard
		{
			// The "*" prefix marks a board with no device path; the factory strips it and serves
			// AD9172 modes.
			get { return new EvalBoardRef(ixnebexDevice, String.Empty, "*AD9172"); }
		}

		public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
		{
            // Builds the prefix as name, backslash, "Unit" plus index, backslash. For example, a
            // controller named "Ctl" with index 2 gives "Ctl\Unit2\".
            String pathToMatch = String.Format("{0}\\Unit{1}\\", ixnebexDevice.FriendlyName, ixnebexDevice.DeviceIndex);
			List<EvalBoardRef> ret = new List<EvalBoardRef>();
            foreach (String devPath in devicePaths) {
                if (devPath.StartsWithOrdinal(pathToMatch, true)) {  
                    // Only the text after the prefix is searched for a model name.
                    String deviceName = devPath.Substring(pathToMatch.Length);
                    // Checks run in this fixed order and the first match wins, so a path holding
                    // two model names is listed once, under the earlier one.
                    if (deviceName.Contains("AD9171", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD9171"));
					} else if (deviceName.Contains("AD9172", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD9172"));
					} else if (deviceName.Contains("AD9173", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD9173"));
					} else if (deviceName.Contains("AD9174", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD9174"));
					} else if (deviceName.Contains("AD9175", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD9175"));
					} else if (deviceName.Contains("AD9176", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD9176"));
					} else if (deviceName.Contains("AD80382", true)) {
                        ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "AD80382"));
                    } else if (deviceName.Contains("DRFV2", true)) {
						ret.Add(new EvalBoardRef(ixnebexDevice, devPath, "DRFv2"));
					}
                }
			}
            // Paths without the prefix or without any known model are skipped. An empty input
            // gives an empty array.
            return ret.ToArray();
		}

		public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef evalBoard, IndividualUnitControl parentControl)
		{
			// A display name the factory does not know throws ArgumentException here, before any
			// UI is built.
			EvalBoardDeviceModes modes = EvalBoardDeviceModesFactory.GetInstance().CreateEvalBoardDeviceModes(evalBoard.DisplayName);
			EvalBoardDeviceModel model = new EvalBoardDeviceModel(evalBoard.IXNEBEX, modes, evalBoard.DisplayName);
			return new AD9172UserControl(parentControl, evalBoard, model);
		}
	}
}
