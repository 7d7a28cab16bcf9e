/*
 * Finds AD9122-family evaluation boards on USB through NI-VISA and builds the control interface
 * for a chosen board. GetAttachedEvalBoards runs two scans in a fixed order, each appending to one
 * shared list passed by ref. The first scan covers raw resources with product id 0x7024, matched
 * by name or by the product string read from the device. The second adds every 0x7025 resource as
 * an MSDPD board. GenerateUI picks the 72-pin interface variant from the board's display name, and
 * every board reference carries the device given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using NationalInstruments.VisaNS;
using DortaTor.IXNEBEX.EvalBoard.AD9122;

namespace DortaTor.IXNEBEX.EvalBoard.AD9122
{
	public class RevA : IEvalBoardInterface
	{
		private IHardwareDevice ixnebex_device;
		public RevA(IHardwareDevice ixnebex_device)
		{
			this.ixnebex_device = ixnebex_device;
		}

		override public string[] CompatiblePatternGenerators { get { return new string[] { "IXNEBEX2", "IXNEBEX3", "SDPH1", "ADS7-V2" }; } }

		override public string FriendlyName { get { return "AD9122 Evaluation Board Interface"; } }

		/// <summary>
		/// The attachedDevices argument is ignored; discovery always queries VISA directly.
		/// </summary>
		override public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
		{
			return GetAttachedEvalBoards();
		}

		override public EvalBoardRef[] GetAttachedEvalBoards()
		{
			List<EvalBoardRef> correctEvalBoards = new List<EvalBoardRef>();
			FindAD9122boards(ref correctEvalBoards);
			FindMSDPDboards(ref correctEvalBoards);

			return correctEvalBoards.ToArray() ;
		}

		private void FindAD9122boards(ref List<EvalBoardRef> correctEvalBoards) {
			string[] resources = new string[0];
			// An ArgumentException from the search is treated as no boards found, leaving the list
			// unchanged.
			try	{ resources	= ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW"); }
			catch (ArgumentException) { return; }
			// Each name match returns at once, so this scan adds at most one named board and
			// examines no later resources. With resources "…::AD9121…" then "…::AD9122…", only
			// AD9121 is added.
			foreach (string resource in resources)	{
				// Since I can't figure out how to get detailed attribute information, satisfy myself with the generic description
				if (resource.Contains("::AD9122"))
				{
					correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9122"));
					return;
				}
				else if (resource.Contains("::AD9121"))
				{
					correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9121"));
					return;
				}
				else if (resource.Contains("::AD9120"))
				{
					correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9120"));
					return;
				}
				else if (resource.Contains("::AD9125"))
				{
					correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9125"));
					return;
				}
                else if (resource.Contains("::AD9124"))
                {
                    correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9124"));
                    return;
                }
                else if (resource.Contains("::AD9123"))
                {
                    correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9123"));
                    return;
                }
                else if (resource.Contains("NI-VISA")) {
                    /*
					* Older boards don't include a description in the resource name,
					* so read the product string descriptor from the device itself.
					*/

                    UsbRaw raw_session = null;
					try {
						raw_session = new UsbRaw(resource, AccessModes.NoLock, 500, true);
						// Reads the 18-byte standard device descriptor; byte 15 of it is the
						// iProduct string index.
						byte[] statusBytes = raw_session.ControlIn(
							(short)0x80,                                                /* bmRequestType - device to host, standard, device */
							(short)6,                                                   /* GET_DESCRIPTOR */
							(short)0x0100,                                              /* device descriptor */
							0x0000,                                                     /* index */
							18                                                          /* device descriptor length */
							);

						// Requests the product string: with iProduct 2, wValue is 0x0302, and 1033
						// is language id 0x0409.
						byte[] desc_bytes = raw_session.ControlIn(
							(short)0x80,                                                                        /* bmRequestType - device to host, standard, device */
							(short)6,                                                                           /* GET_DESCRIPTOR */
							(short)(0x0300 | (short)statusBytes[15]),                                           /* string descriptor, iProduct index */
							1033,                                                                               /* language id - English (US) */
							255                                                                                 /* maximum length */
							);

                        // The first two bytes are the descriptor's length and type. Zeroing them
                        // makes the first UTF-16 character a null, which Substring(1) then drops,
                        // leaving only the text.
                        desc_bytes[0] = 0;
                        desc_bytes[1] = 0;

						string instrument_desc = UnicodeEncoding.Unicode.GetString(desc_bytes).Substring(1);
						if (instrument_desc.StartsWith("AD9122 w/ AD5375 Evaluation Board"))
						{
							correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9122"));
						}
						else if (instrument_desc.StartsWith("AD9122 w/ AD5372 Evaluation Board"))
						{
							correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9122"));
						}
						else if (instrument_desc.StartsWith("AD9122 CMOS Evaluation Board"))
						{
							// The specific prefixes are tested before the generic "AD9122" check,
							// so a CMOS board is reported as AD9125 rather than AD9122.
							correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9125"));
						}
						else if (instrument_desc.StartsWith("AD9125 Evaluation Board"))
						{
							correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9125"));
						}
						else if (instrument_desc.Substring(0, 6) == "AD9122")
						{
							correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9122"));
						}
					} catch (VisaException) {
                    } catch (Exception) {
                    } finally {
						// The session is null if the UsbRaw constructor threw; otherwise it is
						// disposed whether or not the reads succeeded.
						if (raw_session != null)
                            raw_session.Dispose();
					}
				}
                else
                {
                    // A resource that matches no known name and is not a generic NI-VISA entry
                    // is skipped, and the scan goes on with later resources.
                    continue;
                }
			}
		}

        private void FindMSDPDboards(ref List<EvalBoardRef> correctEvalBoards)
        {
            string[] resources = new string[0];
            try { resources = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7025::?*::RAW"); }
            catch (ArgumentException) { return; }
            // Every resource found here is added as an MSDPD board, with no check of its name.
            foreach (string resource in resources) {
                correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9122 (MSDPD)"));
            }
        }

		/// <summary>
		/// Has an empty resource name; the leading asterisk in the display name sets it apart from
		/// detected boards.
		/// </summary>
		override public EvalBoardRef UnconnectedEvalBoard { get { return new EvalBoardRef(ixnebex_device, "", "*AD9122 RevA"); } }

        override public IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The prefix check decides the constructor flag. "AD9125" takes the true path, while
            // "AD9122 (MSDPD)" starts with AD9122 and takes the false path.
            if (eval_brd.DisplayName.StartsWith("AD9125") || eval_brd.DisplayName.StartsWith("AD9124") 
                || eval_brd.DisplayName.StartsWith("AD9123"))
            {
                IEvalBoardDevice user = new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.resourceName, true);
                // The interface is returned disabled in both branches.
                user.Enabled = false;
                return user;
            }
            else
            {
                IEvalBoardDevice user = new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.resourceName, false);
                user.Enabled = false;
                return user;
            }
        }
	}
}
