/*
 * Exposes one connected controller's register access and JESD204 core settings through the
 * IDPGService and IJesd204CoreService interfaces, forwarding each call to the first entry of
 * Form1.ConnectedControllers. All hardware access goes through two properties: IxnebexDevice picks
 * the controller's device, and Jesd204Core casts that device's converter interface to
 * IJESD204Core. Per-direction methods take a Jesd204XcvrType, send Tx to the Tx side and any other
 * value to the Rx side, and most check for a core first, skipping setters or returning a fixed
 * value when none is present. LoopBackTest combines these pieces: it sets the lane count,
 * synchronizes clocks, downloads a pattern through DownloadData and reads it back with the Rx
 * capture calls. The class declares no fields, so all state lives in the device.
 */
using System;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using System.IO;
using DortaTor.Vector.Common.VectorChunker;

namespace IXNEBEXDownloader
{
    // Implementation of IDPGService wrapper so that IXNEBEX API is accessible remotely, and so that lvl1 family supports these features
    public class IXNEBEXService : IDPGService, IJesd204CoreService
    {
        // helper to fetch access to API
        private IControllerDevice IxnebexDevice
        {
            // Only index 0 is used, so with two or more controllers connected the others are never
            // reached through this service. A count of zero gives null, and every method that
            // checks for a device, directly or through Jesd204Core, treats that as no device.
            get
            {
                // IxnebexDevice is evaluated again on each access, so a method that reads it several
                // times can see a different device, or null, if the controller list changes
                // between reads.
                if (Form1.ConnectedControllers.Count <= 0)
                    return null;
                else
                    return Form1.ConnectedControllers[0].Device;
            }
        }

        // The JESD204 core of that unit, null where it has none (an LVDS unit): the JESD204 calls
        // below then answer as with no unit connected.
        private IJESD204Core Jesd204Core
        {
            // Each access runs the device lookup again. A null check followed by a use therefore
            // reads it twice, which is why LoopBackTest copies it into a local before a long run
            // of calls.
            get { return IxnebexDevice?.ConverterInterface as IJESD204Core; }
        }

        // Expose on the interface
        // JESD Clock Select define regarding JESD XCVR Required Clock Configurations and Calibrations

        // AutoPllSelect Property will allow User to Select what PLL to be used
        public void SetAutoPllSelect(bool enable)
        {
            // When there is no core the value is dropped and the caller gets no signal that
            // nothing was set.
            if (Jesd204Core != null)
                Jesd204Core.Clocks.AutoPllSelect = enable;
        }

        // AutoPllSelect Property will allow User to Select what PLL to be used
        public bool GetAutoPllSelect()
        {
            // False means either that the option is off or that no core exists, so a false result
            // does not prove a device is connected.
            if (Jesd204Core == null)
                return false;
            return Jesd204Core.Clocks.AutoPllSelect;
        }

        // PllType Property will allow User to Select which PLL to be used
        public void ConfigureClocks(Jesd204XcvrType xcvrType, Jesd204PllType pllType, int refClockNum)
        {
            // xcvrType, pllType and refClockNum are passed on as given, with no range check here.
            if (Jesd204Core != null)
                Jesd204Core.Clocks.Configure(xcvrType, pllType, refClockNum);
        }


        // Expose on the interface
        // JESD Tx Xcvr Configuration C.#
        /// <summary>
        /// Sets both sides to numLanes lanes, sends a counting pattern on Tx, captures as many
        /// samples on Rx and compares them; the outcome, pass or fail, comes back as text.
        /// </summary>
        public string LoopBackTest(int numLanes)
        {
            // numSamples sets both the length of each pattern array and the capture size, so sent
            // and received line up index for index.
            const uint numSamples = 1024;
            // This bounds only the ReadCapture wait, not the download or the clock
            // synchronization.
            const uint msTimeout = 1000;

            // Checked before the try block so that a missing core gives a specific message instead
            // of exception text.
            if (Jesd204Core == null)
                return "FAIL: no IXNEBEX device connected.";
            // A zero or negative count is rejected before any hardware is touched. No upper bound
            // is checked, so a count that is too large reaches the L setters, and anything they
            // throw is reported by the catch below.
            if (numLanes <= 0)
                return "FAIL: invalid lane count " + numLanes + ".";

            // From here on every exception, including those from DownloadData and the capture
            // calls, becomes a "FAIL: " string, so the method reports problems as text rather than
            // throwing.
            try
            {
                // Holding the core in a local keeps every step below on the same core, even if the
                // controller list changes during the test.
                IJESD204Core core = Jesd204Core;
                // Tx and Rx get the same lane count before SyncClocks runs, so synchronization
                // happens with both sides configured alike.
                core.Tx.L = numLanes;
                core.Rx.L = numLanes;
                // SyncClocks is called with force set to true. A false result ends the test before
                // any data is sent.
                if (!core.Clocks.SyncClocks(true))
                    return "FAIL: clocks did not synchronize.";

                // Converter i sends i, i+1, i+2... so a swapped converter shows as well as a
                // wrong sample.
                ushort[][] sent = new ushort[core.Tx.M][];
                // With numSamples at 1024, array 0 holds 0 to 1023, array 1 holds 1 to 1024, and
                // so on. There is one array per Tx.M.
                for (int i = 0; i < sent.Length; i++)
                    sent[i] = Enumerable.Range(i, (int)numSamples).Select(x => (ushort)x).ToArray();
                // This is the public DownloadData below, which wraps each array in a DataChunker
                // before it is handed to Tx.
                DownloadData(sent);

                // The capture starts at address 0 and covers exactly numSamples, matching the
                // pattern length.
                core.Rx.SetupCapture(0, numSamples);
                // StartCapture comes after DownloadData, so capturing begins only once the pattern
                // has been handed to Tx.
                core.Rx.StartCapture(CaptureMode.Immediate);
                ushort[][] received;
                // ReadCapture fills received through its out parameter and gets msTimeout as its
                // wait limit.
                if (core.Rx.ReadCapture(0, numSamples, msTimeout, out received))
                    return "FAIL: capture read time out.";

                // The loop runs over sent, not received, so extra arrays from Rx are ignored,
                // while fewer arrays than Tx.M fail at the first missing index.
                for (int i = 0; i < sent.Length; i++)
                {
                    // Rejects a null, missing or short array before indexing. An array longer than
                    // numSamples passes, because only its first numSamples values are compared.
                    if (received == null || i >= received.Length || received[i] == null || received[i].Length < numSamples)
                        return "FAIL: converter " + i + " returned too few samples.";
                    // The loop returns on the first mismatch, so the message names only the
                    // earliest wrong value. For example, converter 1 at sample 5 expects 1 + 5 = 6
                    // and would report "sent 6, received" followed by the value read.
                    for (int j = 0; j < numSamples; j++)
                    {
                        if (received[i][j] != sent[i][j])
                            return "FAIL: converter " + i + " sample " + j + ": sent " + sent[i][j] + ", received " + received[i][j] + ".";
                    }
                }
                // With numLanes 4 and Tx.M 2, this returns "PASS: 4 lanes, 2 converters, 1024
                // samples each."
                return "PASS: " + numLanes + " lanes, " + sent.Length + " converters, " + numSamples + " samples each.";
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the exception type and stack trace are lost.
                return "FAIL: " + ex.Message;
            }
        }

        /// <summary>
        /// Same effect as Reset with Jesd204XcvrType.Tx, since both end in Tx.Reset.
        /// </summary>
        public void ResetTx()
        {
            if (Jesd204Core != null)
                Jesd204Core.Tx.Reset();
        }

        // Expose on the interface
        // JESD Rx Xcvr Configuration SYS_JESD_XCVR_RX_RST
        public void ResetRx()
        {
            // Same effect as Reset with any non-Tx type, since both end in Rx.Reset.
            if (Jesd204Core != null)
                Jesd204Core.Rx.Reset();
        }

        /// <summary>
        /// To Reset Clocks Configurations and to restore to a default state
        /// </summary>
        public void ResetClocks()
        {
            // Does nothing without a core. Nothing here calls SyncClocks after the reset.
            if (Jesd204Core != null)
                Jesd204Core.Clocks.Reset();
        }

        // Expose on the interface
        // JESD Tx JESD Framer 0 SYNC STATUS
        public SyncState GetSyncState(Jesd204XcvrType xcvrType, int framerNum)
        {
            // framerNum indexes Framers directly and is not range-checked here.
            if (Jesd204Core != null)
            {
                // Any xcvrType other than Tx selects the Rx side, not just Rx itself. Every
                // per-direction method below uses this same two-way split.
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.Framers[framerNum].SyncState;
                else
                    return Jesd204Core.Rx.Framers[framerNum].SyncState;
            }
            // SyncState.Unknown is the value reported when no device is connected.
            return SyncState.Unknown;
        }

        // Expose on the interface
        // JESD Tx Xcvr Configuration JESD_XCVR_Tx_STATUS
        public string GetStatus(Jesd204XcvrType xcvrType)
        {
            // An empty string, not null, is the answer when there is no core. Otherwise the text
            // is whatever the chosen side's GetStatus returns.
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.GetStatus();
                else
                    return Jesd204Core.Rx.GetStatus();
            }

            return string.Empty;
        }

        // Expost on the interface
        // Download the DAC Tx. Stuff your data samples into the data array and send it
        public void DownloadData(UInt16[][] data)
        {
            // This method has no null guard, unlike the setters. With no controller (or no JESD204
            // core) connected, the call fails instead of being silently ignored.
            Jesd204Core.Tx.DownloadVector(data.Select(d => (IVectorChunker)new DataChunker(d)).ToArray());
        }

        // Access arbitrary device registers
        public uint ReadRegister(uint address)
        {
            // Checks IxnebexDevice rather than Jesd204Core, so register access still works on a
            // unit whose converter interface is not an IJESD204Core.
            if (IxnebexDevice != null)
            {
                return IxnebexDevice.ReadRegister(address);
            }
            // 0xFFFF is the answer when no controller is connected, so a register that really
            // holds 0xFFFF looks the same to the caller.
            return 0xFFFF;
        }

        // Write to arbitrary registers that we may need
        public void WriteRegister(uint address, uint val)
        {
            // Without a connected controller the write is dropped and the caller is not told.
            if (IxnebexDevice != null)
            {
                IxnebexDevice.WriteRegister(address, val);
            }
        }

        // Helper to dump registers to file. Some registers are port multiplexed which is why this might look convoluted.
        public void DumpRegs(string fileSpec, uint baseAddr)
        {
            // StreamWriter(string) overwrites any existing file at fileSpec, and the using block
            // closes it even if a register access throws partway through.
            using (System.IO.StreamWriter regFile = new System.IO.StreamWriter(fileSpec))
            {
                // get the generic regs
                for (int i = 0; i < 256; ++i)
                {
                    // Each register is read twice and the first value is thrown away. The line
                    // written holds the offset i, not the full address, so i = 5 reads 0x305 and
                    // prints a line starting "0x05".
                    IxnebexDevice.ReadRegister((uint)(i + 0x300)); // select the right port
                    // X2 sets only a minimum width, so values above 0xFF print with more hex
                    // digits.
                    regFile.WriteLine("0x" + (i).ToString("X2") + " 0x" + IxnebexDevice.ReadRegister((uint)(i + 0x300)).ToString("X2"));
                }

                // select the tx
                IxnebexDevice.WriteRegister(956, 0x11);
                // Registers 956 and 957 are written as a pair. The Tx block sets them to 0x11 and
                // 0x00, the Rx block swaps those values, and the end of the method sets both back
                // to 0x00.
                IxnebexDevice.WriteRegister(957, 0x00);
                // The same nineteen addresses are read once per selection, so the file holds 256
                // generic lines, then 19 lines labelled Tx, then 19 labelled Rx.
                uint[] framers = new uint[] { 0x3c0, 0x3c8, 0x3c9, 0x3ca, 0x3d0, 0x3d1, 0x3d2, 0x3d3, 0x3d4, 0x3d5, 0x3d6, 0x3d7, 0x3d8, 0x3d9, 0x3da, 0x3db, 0x3dc, 0x3dd, 0x3de };
                foreach (uint framerReg in framers)
                {
                    // These reads come after the selection writes above, and the "Tx:" label
                    // reflects only that write order.
                    regFile.WriteLine("Tx: 0x" + framerReg.ToString("X2") + " 0x" + IxnebexDevice.ReadRegister(framerReg).ToString("X2"));
                }

                // select the rx
                IxnebexDevice.WriteRegister(956, 0x00);
                // Mirrors the Tx selection, with the two values swapped between the registers.
                IxnebexDevice.WriteRegister(957, 0x11);
                foreach (uint framerReg in framers)
                {
                    regFile.WriteLine("Rx: 0x" + framerReg.ToString("X2") + " 0x" + IxnebexDevice.ReadRegister(framerReg).ToString("X2"));
                }

                // set back
                IxnebexDevice.WriteRegister(956, 0x00);
                // This restore sits inside the using block, not in a finally, so it runs only if
                // every earlier read and write succeeded.
                IxnebexDevice.WriteRegister(957, 0x00);
            }
        }

        /// <summary>
        /// This overload has no null guard and fails when no controller is connected. The text it
        /// returns is the device name followed by " FPGA: " and whether its FPGA image is loaded.
        /// </summary>
        public string GetStatus()
        {
            // Reads IxnebexDevice twice, once for the name and once for the FPGA flag. A device
            // named X with its image loaded gives "X FPGA: loaded".
            return IxnebexDevice.FriendlyName + " FPGA: " + (IxnebexDevice.IsFpgaImageLoaded ? "loaded" : "not loaded");
        }

        /// <summary>
        /// Per-direction form of ResetTx and ResetRx.
        /// </summary>
        public void Reset(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.Reset();
                else
                    Jesd204Core.Rx.Reset();
            }
        }

        /// <summary>
        /// numFramers is stored as given, with no range check here.
        /// </summary>
        public void SetFramerCount(Jesd204XcvrType xcvrType, int numFramers)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.FramerCount = numFramers;
                else
                    Jesd204Core.Rx.FramerCount = numFramers;
            }
        }

        /// <summary>
        /// 0 means either no core or a framer count of zero.
        /// </summary>
        public int GetFramerCount(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.FramerCount;
                else
                    return Jesd204Core.Rx.FramerCount;
            }
            return 0;
        }

        /// <summary>
        /// Returns a snapshot. Each JESD204CoreFramer copies IsEnabled and SyncState, so later
        /// hardware changes do not show in it, and changes to it never reach the device.
        /// </summary>
        public JESD204CoreFramer[] GetFramers(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                IJESD204CoreInterface jesd204 = null;
                if (xcvrType == Jesd204XcvrType.Tx)
                    jesd204 = Jesd204Core.Tx;
                else
                    jesd204 = Jesd204Core.Rx;

                // The array length comes from FramerCount, and the loop fills it in Framers order,
                // putting the i-th framer at index i.
                var result = new JESD204CoreFramer[jesd204.FramerCount];
                int i = 0;
                foreach (var framer in jesd204.Framers)
                {
                    result[i] = new JESD204CoreFramer { IsEnabled = framer.IsEnabled, SyncState = framer.SyncState };
                    i++;
                }
                return result;
            }
            // Null, not an empty array, is the answer when there is no core.
            return null;
        }

        /// <summary>
        /// Writes L, the same property SetL writes, while GetLaneCount reads LaneCount instead.
        /// </summary>
        public void SetLaneCount(Jesd204XcvrType xcvrType, int numLanes)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.L = numLanes;
                else
                    Jesd204Core.Rx.L = numLanes;
            }
        }

        /// <summary>
        /// Reads LaneCount, not the L property that SetLaneCount writes.
        /// </summary>
        public int GetLaneCount(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.LaneCount;
                else
                    return Jesd204Core.Rx.LaneCount;
            }
            return 0;
        }

        public JESD204CoreLane[] GetLanes(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                IJESD204CoreInterface jesd204 = null;
                if (xcvrType == Jesd204XcvrType.Tx)
                    jesd204 = Jesd204Core.Tx;
                else
                    jesd204 = Jesd204Core.Rx;

                // The array is sized by LaneCount. Each entry copies IsInverted into
                // InvertPolarity and casts the uint LaneNumber to int LogicalLane.
                var result = new JESD204CoreLane[jesd204.LaneCount];
                int i = 0;
                foreach (var lane in jesd204.Lanes)
                {
                    result[i] = new JESD204CoreLane { InvertPolarity = lane.IsInverted, LogicalLane = (int)lane.LaneNumber };
                    i++;
                }
                return result;
            }
            return null;
        }

        public void SetJESD204Lane(Jesd204XcvrType xcvrType, int laneNum, JESD204CoreLane l)
        {
            if(Jesd204Core != null)
            {
                IJESD204CoreInterface jesd204 = null;
                if (xcvrType == Jesd204XcvrType.Tx)
                    jesd204 = Jesd204Core.Tx;
                else
                    jesd204 = Jesd204Core.Rx;
                // laneNum picks an entry in Lanes directly, with no range check here.
                IJESD204CoreLane jLane = jesd204.Lanes[laneNum];
                // The int-to-uint cast runs unchecked by default, so a LogicalLane of -1 is stored
                // as 4294967295.
                jLane.LaneNumber = (uint)l.LogicalLane;
                // This is a separate write after LaneNumber, so an exception here leaves the new
                // lane number in place with the old polarity.
                jLane.IsInverted = l.InvertPolarity;
            }
        }

        public JESD204CoreLane GetJESD204Lane(Jesd204XcvrType xcvrType, int laneNum)
        {
            // Lane 0, not inverted, is returned when there is no core, so the caller cannot tell
            // it apart from a real lane with those settings.
            JESD204CoreLane sl = new JESD204CoreLane
            {
                LogicalLane = 0,
                InvertPolarity = false
            };

            if(Jesd204Core != null)
            {
                IJESD204CoreInterface jesd204 = null;
                if (xcvrType == Jesd204XcvrType.Tx)
                    jesd204 = Jesd204Core.Tx;
                else
                    jesd204 = Jesd204Core.Rx;

                // laneNum is not range-checked here.
                var lane = jesd204.Lanes[laneNum];

                sl.LogicalLane = (int)lane.LaneNumber;
                sl.InvertPolarity = lane.IsInverted;
            }

            return sl;
        }

        public void SetDDRMemory(Jesd204XcvrType xcvrType, DDRMemorySelect memSelect)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.DDRMemory = memSelect;
                else
                    Jesd204Core.Rx.DDRMemory = memSelect;
            }
        }

        public DDRMemorySelect GetDDRMemory(Jesd204XcvrType xcvrType)
        {
            if(Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.DDRMemory;
                else
                    return Jesd204Core.Rx.DDRMemory;
            }
            // DDR1 is what is reported when there is no device, not a value read from hardware.
            return DDRMemorySelect.DDR1;
        }

        /// <summary>
        /// signalName and pinLocation are passed on unchanged to the chosen side.
        /// </summary>
        public void SetSignalLAPort(Jesd204XcvrType xcvrType, string signalName, int pinLocation)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.SetSignalLAPort(signalName, pinLocation);
                else
                    Jesd204Core.Rx.SetSignalLAPort(signalName, pinLocation);
            }
        }

        public int GetSignalLAPort(Jesd204XcvrType xcvrType, string signalName)
        {
            if(Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.GetSignalLAPort(signalName);
                else
                    return Jesd204Core.Rx.GetSignalLAPort(signalName);
            }

            // -1 is the answer when there is no core. Otherwise the value is whatever the chosen
            // side's GetSignalLAPort returns.
            return -1;
        }

        public void SetEnableSysRefSourcing(Jesd204XcvrType xcvrType, bool enable)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.EnableSysRefSourcing = enable;
                else
                    Jesd204Core.Rx.EnableSysRefSourcing = enable;
            }
        }

        /// <summary>
        /// False means either that sourcing is off or that no core exists.
        /// </summary>
        public bool GetEnableSysRefSourcing(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.EnableSysRefSourcing;
                else
                    return Jesd204Core.Rx.EnableSysRefSourcing;
            }

            return false;
        }

        /// <summary>
        /// To Sync Clocks acc. to the SyncAll Requirements
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public bool SyncClocks(bool force)
        {
            // force is passed straight through. False also comes back when there is no core, the
            // same as a sync that did not succeed.
            if (Jesd204Core == null)
                return false;
            return Jesd204Core.Clocks.SyncClocks(force);
        }

        public void SetEnable(Jesd204XcvrType xcvrType, bool enable)
        {
            if(Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.Enable = enable;
                else
                    Jesd204Core.Rx.Enable = enable;
            }
        }

        /// <summary>
        /// False means either disabled or no core.
        /// </summary>
        public bool GetEnable(Jesd204XcvrType xcvrType)
        {
            if(Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.Enable;
                else
                    return Jesd204Core.Rx.Enable;
            }

            return false;
        }

        public double GetLineRate(Jesd204XcvrType xcvrType)
        {
            if(Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.LineRate;
                else
                    return Jesd204Core.Rx.LineRate;
            }

            // 0.0 is the answer when there is no core.
            return 0.0;
        }

        public JESD204Revision GetJESD204Revision(Jesd204XcvrType xcvrType)
        {
            if(Jesd204Core != null)
            {
                // Each side is cast to the concrete JESD204CoreInterface. A side of another type
                // gives null, and ToRevision turns that into B.
                if (xcvrType == Jesd204XcvrType.Tx)
                    return ToRevision(Jesd204Core.Tx as JESD204CoreInterface);
                else
                    return ToRevision(Jesd204Core.Rx as JESD204CoreInterface);
            }

            // B is the answer when there is no core, the same value ToRevision gives for a side it
            // cannot read.
            return JESD204Revision.B;
        }

        // Only cores built on JESD204CoreInterface hold a revision; any other core reports B, as
        // with no device.
        private static JESD204Revision ToRevision(JESD204CoreInterface core)
        {
            // The stored revision is cast to JESD204Revision. A number matching no member still
            // casts without error and comes back as that number.
            return core != null ? (JESD204Revision)core.JESD204Revision : JESD204Revision.B;
        }

        /// <summary>
        /// SetL through GetCS each forward one property to the chosen side. With no core, the
        /// setters do nothing and the getters return 0, or false for the two bool properties.
        /// </summary>
        public void SetL(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.L = val;
                else
                    Jesd204Core.Rx.L = val;
            }
        }

        public int GetL(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.L;
                else
                    return Jesd204Core.Rx.L;
            }

            return 0;
        }

        public void SetF(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.F = val;
                else
                    Jesd204Core.Rx.F = val;
            }
        }

        public int GetF(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.F;
                else
                    return Jesd204Core.Rx.F;
            }

            return 0;
        }

        public void SetK(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.K = val;
                else
                    Jesd204Core.Rx.K = val;
            }
        }

        public int GetK(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.K;
                else
                    return Jesd204Core.Rx.K;
            }

            return 0;
        }

        public void SetN(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.N = val;
                else
                    Jesd204Core.Rx.N = val;
            }
        }

        public int GetN(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.N;
                else
                    return Jesd204Core.Rx.N;
            }

            return 0;
        }

        public void SetNp(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.Np = val;
                else
                    Jesd204Core.Rx.Np = val;
            }
        }

        public int GetNp(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.Np;
                else
                    return Jesd204Core.Rx.Np;
            }

            return 0;
        }

        public void SetM(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.M = val;
                else
                    Jesd204Core.Rx.M = val;
            }
        }

        public int GetM(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.M;
                else
                    return Jesd204Core.Rx.M;
            }

            return 0;
        }

        public void SetS(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.S = val;
                else
                    Jesd204Core.Rx.S = val;
            }
        }

        public int GetS(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.S;
                else
                    return Jesd204Core.Rx.S;
            }

            return 0;
        }

        /// <summary>
        /// HD and Scrambling are the bool members of this group, and their getters return false
        /// when there is no core.
        /// </summary>
        public void SetHD(Jesd204XcvrType xcvrType, bool val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.HD = val;
                else
                    Jesd204Core.Rx.HD = val;
            }
        }

        public bool GetHD(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.HD;
                else
                    return Jesd204Core.Rx.HD;
            }

            return false;
        }

        public void SetScrambling(Jesd204XcvrType xcvrType, bool val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.Scrambling = val;
                else
                    Jesd204Core.Rx.Scrambling = val;
            }
        }

        public bool GetScrambling(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.Scrambling;
                else
                    return Jesd204Core.Rx.Scrambling;
            }

            return false;
        }

        public void SetCF(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.CF = val;
                else
                    Jesd204Core.Rx.CF = val;
            }
        }

        public int GetCF(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.CF;
                else
                    return Jesd204Core.Rx.CF;
            }

            return 0;
        }

        public void SetCS(Jesd204XcvrType xcvrType, int val)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.CS = val;
                else
                    Jesd204Core.Rx.CS = val;
            }
        }

        public int GetCS(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.CS;
                else
                    return Jesd204Core.Rx.CS;
            }

            return 0;
        }


        public JESD204Params GetJESD204Params(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                IJESD204CoreInterface jesd204 = null;
                if (xcvrType == Jesd204XcvrType.Tx)
                    jesd204 = Jesd204Core.Tx;
                else
                    jesd204 = Jesd204Core.Rx;

                // Copies twelve properties into a new JESD204Params, converting Subclass from
                // SubclassMode to int.
                return new JESD204Params()
                {
                    M = jesd204.M,
                    L = jesd204.L,
                    S = jesd204.S,
                    F = jesd204.F,
                    N = jesd204.N,
                    Np = jesd204.Np,
                    K = jesd204.K,
                    SubClass = (int)jesd204.Subclass,
                    Scrambling = jesd204.Scrambling,
                    HD = jesd204.HD,
                    CF = jesd204.CF,
                    CS = jesd204.CS
                };
            }

            // Null is the answer when there is no core.
            return null;
        }
        public void SetJESD204Params(Jesd204XcvrType xcvrType, JESD204Params p)
        {
            if (Jesd204Core != null)
            {
                IJESD204CoreInterface jesd204 = null;
                if (xcvrType == Jesd204XcvrType.Tx)
                    jesd204 = Jesd204Core.Tx;
                else
                    jesd204 = Jesd204Core.Rx;

                // The properties are written one at a time in the fixed order M, L, S, F, N, Np,
                // K, Subclass, Scrambling, HD, CF, CS. An exception partway through leaves the
                // earlier values applied.
                jesd204.M = p.M;
                jesd204.L = p.L;
                jesd204.S = p.S;
                jesd204.F = p.F;
                jesd204.N = p.N;
                jesd204.Np = p.Np;
                jesd204.K = p.K;
                // The int is cast back to SubclassMode, and any int casts without error, even one
                // matching no member.
                jesd204.Subclass = (SubclassMode)p.SubClass;
                jesd204.Scrambling = p.Scrambling;
                jesd204.HD = p.HD;
                jesd204.CF = p.CF;
                jesd204.CS = p.CS;
            }
        }

        public void SetSubclass(Jesd204XcvrType xcvrType, SubclassMode subclass)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    Jesd204Core.Tx.Subclass = subclass;
                else
                    Jesd204Core.Rx.Subclass = subclass;
            }
        }

        public SubclassMode GetSubclass(Jesd204XcvrType xcvrType)
        {
            if (Jesd204Core != null)
            {
                if (xcvrType == Jesd204XcvrType.Tx)
                    return Jesd204Core.Tx.Subclass;
                else
                    return Jesd204Core.Rx.Subclass;
            }

            // Subclass0 is the answer when there is no core.
            return SubclassMode.Subclass0;
        }

        /// <summary>
        /// Enable Sync Sourcing on Rx side
        /// </summary>
        public void SetEnableSyncSourcingRx(bool enable)
        {
            if (Jesd204Core != null)
                Jesd204Core.Rx.EnableSyncSourcing = enable;
        }

        public bool GetEnableSyncSourcingRx()
        {
            // False means either sourcing is off or there is no core.
            if (Jesd204Core == null)
                return false;
            return Jesd204Core.Rx.EnableSyncSourcing;
        }

        /// <summary>
        /// To Setup Capture. 
        /// address - The start address of memory from RAM to capture
        /// numsamples - The number of samples captured for RAM to USB Buffer
        /// </summary> 
        public void SetupCapture(uint address, uint numSamples)
        {
            // address and numSamples are passed on unchanged. LoopBackTest calls the same Rx
            // method with address 0.
            if (Jesd204Core != null)
                Jesd204Core.Rx.SetupCapture(address, numSamples);
        }

        public void StartCapture(CaptureMode captureMode)
        {
            // LoopBackTest calls this after SetupCapture.
            if (Jesd204Core != null)
                Jesd204Core.Rx.StartCapture(captureMode);
        }

        public void StopCapture()
        {
            if (Jesd204Core != null)
                Jesd204Core.Rx.StopCapture();
        }

        /// <summary>
        /// Because Done is also the no-device answer, a loop polling for Done ends at once when the
        /// device is gone.
        /// </summary>
        public CaptureState GetCaptureStatus()
        {
            // Done is the value reported when no device is connected.
            if (Jesd204Core != null)
                return Jesd204Core.Rx.CaptureStatus;
            else
                return CaptureState.Done;
        }

        /// <summary>
        /// The address argument is not passed to CaptureStream, so only numSamples and the timeout
        /// reach it. Jesd204Core is passed even when it is null.
        /// </summary>
        public Stream CaptureStream(uint address, uint numSamples, uint msTimeout)
        {
            // Every call builds a new CaptureStream and returns it, and from then on the caller
            // holds that Stream.
            return new CaptureStream(Jesd204Core, numSamples, msTimeout);
        }
    }
}
