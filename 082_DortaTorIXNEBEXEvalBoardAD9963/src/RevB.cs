/*
 * Lists the evaluation boards attached to one hardware device and builds a control for a chosen
 * board. It searches local VISA resources with a USB pattern and turns the first recognised
 * resource name into a display name. GenerateUI then picks the control class from that display
 * name, so the two must use the same strings.
 */
using System;
using NationalInstruments;
using NationalInstruments.VisaNS;
using System.Windows.Forms;
using System.Collections.Generic;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9963
{
	public class RevB : IEvalBoardInterface
	{
		private IHardwareDevice ixnebex_device;
		
		public RevB(IHardwareDevice ixnebex_device)
		{
			this.ixnebex_device = ixnebex_device;
		}
		
		public string FriendlyName
		{
			get { return "AD9963 Evaluation Board Interface"; }
		}
		
		public string[] CompatiblePatternGenerators
		{
			get {
				return new string[] {"IXNEBEX2", "DPGIO"};
			}
		}
		
		public EvalBoardRef[] AttachedEvalBoards
		{
			get {
				List<EvalBoardRef> boards = new List<EvalBoardRef>();
				string[] resourceNames;

				try
				{
					resourceNames = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
				}
				catch (ArgumentException)
				{
					// An ArgumentException from the search counts as no boards found and gives an
					// empty array.
					return new EvalBoardRef[0];
				}
				
				// At most one board is returned: the first recognised name ends the scan, and any
				// other name is skipped.
				foreach (string resourceName in resourceNames)
				{
					// The checks run in this order, so a name containing both "AD9963 RevB" and
					// "HSC09007" is labelled "AD9963 R1".
					if(resourceName.Contains("AD9963 RevB"))
					{
						boards.Add(new EvalBoardRef(ixnebex_device, resourceName, "AD9963 R1"));
						break;
					}
					else if(resourceName.Contains("HSC09007") || resourceName.Contains("HSC09010"))
					{
						boards.Add(new EvalBoardRef(ixnebex_device, resourceName, "AD9963"));
						break;
					}
					else if(resourceName.Contains("AD9961"))
					{
						boards.Add(new EvalBoardRef(ixnebex_device, resourceName, "AD9961"));
						break;
					}
					else if(!resourceName.Contains("NI-VISA"))
						continue;
				}
				return boards.ToArray();
			}
		}
		
		public EvalBoardRef UnconnectedEvalBoard
		{
			get {
				// The placeholder board has an empty resource name, and its "AD9963 R2" label
				// sends it to UserInterfaceR2.
				return new EvalBoardRef(ixnebex_device, "", "AD9963 R2");
			}
		}

		public IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, DortaTor.IXNEBEX.UI.IndividualUnitControl parent_control)
		{
			// Only "AD9963 R1" gets UserInterface, while "AD9963", "AD9961" and "AD9963 R2" all
			// fall through to the default.
			switch (eval_brd.DisplayName)
			{
				case "AD9963 R1":
				{
					IEvalBoardDevice uic = new UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
					uic.Enabled = false;
					return uic;
				}
				default:
				{
					IEvalBoardDevice uic = new UserInterfaceR2(eval_brd.IXNEBEX, eval_brd.resourceName);
					uic.Enabled = false;
					return uic;
				}
			}
			
		}
	}
}
