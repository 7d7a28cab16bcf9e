/*
 * Presents a JESD204 receive core by forwarding its properties and calls to the
 * ISubSystemController given to the constructor. The link parameters (L, F, K, N, Np, M, S, CF, CS
 * and the flags) read and write the controller's Jesd204ParamsController, and most integer setters
 * narrow to byte. Capture calls are handed to RunIfType with ICaptureController as the type, so
 * they reach the controller's capture side. ReadCapture polls CaptureStatus until the capture is
 * done or times out. It then reads a lane-aligned block of bytes and unpacks it through lane,
 * frame and sample formatters into one ushort array per converter.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

using DortaTor.Csa;
using DortaTor.Csa.Numerics;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;


namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204
{
    public class Ads7SeriesJesd204Rx : IJESD204CoreInterfaceRx
    {
        #region data members

        /// <summary>Provide access to our FPGA's JESD204 SubSystem interface.</summary>
        private ISubSystemController rxSubSystemController;
        #endregion data members
        #region interface properties

        public bool EnableSyncSourcing
        {
            get { return rxSubSystemController.Jesd204ModeController.EnableSyncSourcing; }
            set { rxSubSystemController.Jesd204ModeController.EnableSyncSourcing = value; }
        }

        public CaptureState CaptureStatus
        {
            // When the controller does not implement ICaptureController, this reports Done, so the
            // wait loop in ReadCapture finds the capture finished on its first check.
            get { return (rxSubSystemController as ICaptureController)?.CaptureStatus ?? CaptureState.Done; }
        }

        public int FramerCount
        {
            get 
            {
                // Reports the number of links the controller holds, which is independent of the M
                // value that ReadCapture uses to size its output.
                return rxSubSystemController.Links.Count;

            }
            set
            {
              // Configure receives a freshly constructed Jesd204Params rather than the L, F, K and
              // other values exposed by this class.
              Jesd204Params jp = new Jesd204Params();

              // Only the value 1 is accepted; any other value throws before the controller is
              // touched.
              if (1==value)
              {
                  rxSubSystemController.Configure(value, jp);
              }
              else
              {
                  throw new ArgumentException("Only 1 framers is supported for Rx.");
              }
            }
        }

        public IJESD204CoreFramer[] Framers
        {
            get
            { 
                return rxSubSystemController.Links.ToArray();
            }
        }

        public int LaneCount
        {
            get
            {
                // Sums only the active lanes across all links, so this count can differ from the L
                // parameter.
                return rxSubSystemController.Links.SelectMany(l => l.ActiveLanes).Count();
            }
        }

        public IJESD204CoreLane[] Lanes
        {
            get
            {
                return rxSubSystemController.Links.SelectMany(l => l.ActiveLanes).ToArray();
            }
        }

        public DDRMemorySelect DDRMemory
        {
            // Any nonzero DdrSelect reads back as DDR2, and any value other than DDR1 is written
            // as 1.
            get { return (rxSubSystemController.DdrSelect == 0) ? DDRMemorySelect.DDR1 : DDRMemorySelect.DDR2; }
            set { rxSubSystemController.DdrSelect = (value==DDRMemorySelect.DDR1) ? 0 : 1; }
        }

        public bool EnableSysRefSourcing
        {
            get
            {
                return rxSubSystemController.Jesd204ModeController.EnableSysRefSourcing;
            }
            set
            {
                rxSubSystemController.Jesd204ModeController.EnableSysRefSourcing = value;
            }
        }

        public bool Enable
        {
            get { return rxSubSystemController.Enable; }
            set { rxSubSystemController.Enable = value; }
        }

        /// <summary>Number of lanes.</summary>
        public int L
        {
            get { return rxSubSystemController.Jesd204ParamsController.L; }
            // In an unchecked context the byte cast keeps only the low 8 bits, so 256 would be
            // stored as 0; the same holds for the other byte-narrowed setters.
            set { rxSubSystemController.Jesd204ParamsController.L = (byte)value; }
        }

        /// <summary>Number of octets per frame.</summary>
        public int F
        {
            get { return rxSubSystemController.Jesd204ParamsController.F; }
            set { rxSubSystemController.Jesd204ParamsController.F = (byte)value; }
        }

        /// <summary>Number of frames per multi-frame.</summary>
        public int K
        {
            get { return rxSubSystemController.Jesd204ParamsController.K; }
            set { rxSubSystemController.Jesd204ParamsController.K = (byte)value; }
        }

        /// <summary>Total bits per converter sample.</summary>
        public int N
        {
            get { return rxSubSystemController.Jesd204ParamsController.N; }
            set { rxSubSystemController.Jesd204ParamsController.N = (byte)value; }
        }

        /// <summary>Useful bits per converter sample.</summary>
        public int Np
        {
            get { return rxSubSystemController.Jesd204ParamsController.Np; }
            set { rxSubSystemController.Jesd204ParamsController.Np = (byte)value; }
        }

        /// <summary>Number of converters (uniquely sampling channels).</summary>
        public int M
        {
            get { return rxSubSystemController.Jesd204ParamsController.M; }
            set { rxSubSystemController.Jesd204ParamsController.M = (byte)value; }
        }

        /// <summary>Number of samples per converter per frame.</summary>
        public int S
        {
            get { return rxSubSystemController.Jesd204ParamsController.S; }
            set { rxSubSystemController.Jesd204ParamsController.S = (byte)value; }
        }

        /// <summary>Enable high density user data format?</summary>
        public bool HD
        {
            get { return rxSubSystemController.Jesd204ParamsController.HD; }
            set { rxSubSystemController.Jesd204ParamsController.HD = (value); }
        }

        /// <summary>Enable data scrambling?</summary>
        public bool Scrambling
        {
            get { return rxSubSystemController.Jesd204ParamsController.Scrambling; }
            set { rxSubSystemController.Jesd204ParamsController.Scrambling = (value); }
        }

        public int CF
        {
            get { return rxSubSystemController.Jesd204ParamsController.CF; }
            set { rxSubSystemController.Jesd204ParamsController.CF = (byte)value; }
        }

        public int CS
        {
            get { return rxSubSystemController.Jesd204ParamsController.CS; }
            set { rxSubSystemController.Jesd204ParamsController.CS = (byte)value; }
        }

        public SubclassMode Subclass
        {
            get { return rxSubSystemController.Jesd204ParamsController.SubClass; }
            set{ rxSubSystemController.Jesd204ParamsController.SubClass = value; }

        }

        public double LineRate
        {
            get { return rxSubSystemController.LineRate; }
        }

        public Ads7SeriesJesd204Rx(ISubSystemController rxSubSystemController)
        {
            this.rxSubSystemController = rxSubSystemController;
        }
        #endregion interface properties

        #region IJESD204CoreInterfaceRx       
        
        
        public void SetupCapture(uint address, uint numSamples)
        {
            rxSubSystemController.RunIfType((ICaptureController c) =>
            {
                c.SetupCapture(address, numSamples);
            });
        }

        public void StartCapture(CaptureMode captureMode)
        {
            rxSubSystemController.RunIfType((ICaptureController c) =>
            {
                c.StartCapture(captureMode);
            });
        }

        public void StopCapture()
        {
            rxSubSystemController.RunIfType((ICaptureController c) =>
            {
                c.StopCapture();
            });
        }

        /// <summary>
        /// Returns true when the capture did not finish in time and false once data has been
        /// decoded. A msTimeout of uint.MaxValue skips waiting entirely, 0 waits until done, and
        /// any other value polls every 10 ms.
        /// </summary>
        public bool ReadCapture(uint address, uint numSamples, uint msTimeout, out ushort[][] capDataLink1)
        {
            int framerCount = M;
            // The outer array is sized by M, one entry per converter; on timeout it is returned
            // with all entries still null.
            capDataLink1 = new ushort[framerCount][];
            if (msTimeout != uint.MaxValue)
            {
                bool waitForever = msTimeout == 0;
                // The timeout becomes a count of 10 ms ticks, rounded up. For example, 25 ms gives
                // 3; the loop then checks the status at ticks 3, 2, 1 and 0, so it makes four
                // checks and sleeps up to about 40 ms before giving up.
                int remainingTicks = (int)Math.Ceiling((double)msTimeout / 10);
                bool captureDone;
                int ticks;
                do
                {
                    captureDone = CaptureState.Done == CaptureStatus;
                    if (!captureDone)
                    {
                        // The sleep happens before the loop condition is tested, so a final
                        // not-done check still costs one more 10 ms sleep before the method
                        // returns true.
                        Thread.Sleep(10);
                    }
                    ticks = remainingTicks;
                    remainingTicks = ticks - 1;
                } while ((ticks > 0 | waitForever) && !captureDone);
                if (!captureDone) { return true; }
            }

            var jp = new Jesd204Params()
            {
                M = (byte)M,
                L = (byte)L,
                F = (byte)F,
                S = (byte)S,
                N = (byte)N,
                Np = (byte)Np,
            };

            // Samples are packed at Np bits each: Np 16 gives 2 bytes a sample, Np 12 gives 3
            // bytes for two samples.
            var numBytesCaptured = (uint)((numSamples * jp.Np * framerCount + 7) / 8);
            // Rounds the byte count up to a whole number of 4-byte words on every lane. For
            // example, 100 samples at Np 12 with M 1 need 150 bytes; with L 2 the unit is 8, so
            // ceil(18.75) × 8 gives 152 bytes.
            var numCaptureBytesX4L = (uint)(Math.Ceiling(numBytesCaptured / (double)(jp.L * 4)) * (jp.L * 4));

            var capData = rxSubSystemController.RunIfType((ICaptureController c) =>
            {
                return c.ReadCapture(address, numCaptureBytesX4L);
            });
            // The capture controller's result being null is treated as a failure and raises
            // InvalidOperationException rather than returning a flag.
            if (null == capData)
                throw new InvalidOperationException("No data was captured!");

            // Limits the buffer to the rounded length, so the formatters see exactly
            // numCaptureBytesX4L bytes.
            capData = capData.Take((int)numCaptureBytesX4L).ToArray((int)numCaptureBytesX4L);

            // Each formatter wraps the previous one, starting from the raw bytes and the
            // parameters in jp; FormatData is called only on the outermost SamplesRx.
            IJesd204DataFormatter formatter = new LaneConverterRx(jp, capData);
            formatter = new FramesRx(formatter);
            formatter = new SamplesRx(formatter);

            capDataLink1 = (ushort[][])formatter.FormatData();
            for (var framerIndex = 0; framerIndex < capDataLink1.Length; framerIndex++)
            {
                // Trims each converter's samples to numSamples, which drops any extra samples
                // decoded from the padding bytes added by the rounding above.
                capDataLink1[framerIndex] = capDataLink1[framerIndex].Take((int)numSamples).ToArray((int)numSamples);
            }
            return false;
        }

        public void Reset()
        {
            rxSubSystemController.Reset();
            // Runs after the controller reset, so the single-framer Configure call in the
            // FramerCount setter is applied to the freshly reset subsystem.
            FramerCount = 1;
        }

        public void SetSignalLAPort(String signal, int location)
        {
            rxSubSystemController.SignalLocationMapController.SetSignalMapping(signal, location);
        }

        public int GetSignalLAPort(String signal)
        {
            return rxSubSystemController.SignalLocationMapController.GetSignalMapping(signal);
        }

        public bool SyncClocks(bool forceReset)
        {
            // The returned value is the lock state of whichever PLL is active after the automatic
            // selection, not necessarily the one that was active before.
            rxSubSystemController.AutoSelectPll(forceReset);
            return rxSubSystemController.ActivePll.IsLocked;
        }

        public string GetStatus()
        {
            var statusText = new System.Text.StringBuilder();

            statusText.AppendFormat($"Rx: {this.FramerCount} framers");
            statusText.AppendLine();

            // The PLL type is inferred from a substring of its name; any name without
            // "QPllController" is reported as Cpll.
            var isQPll = rxSubSystemController.ActivePll.Name.Contains("QPllController");
            var pllLocked = rxSubSystemController.ActivePll.IsLocked;
            statusText.AppendFormat("  Pll: " + (isQPll ? "Qpll" : "Cpll") + (pllLocked ? " Locked" : " Not-Locked"));
            statusText.AppendLine();

            int  numLinks = rxSubSystemController.Links.Count;
            // The report covers at most two links; a link index beyond the count shows as
            // disabled.
            bool rxEnabled0 = numLinks>0?rxSubSystemController.Links[0].IsEnabled:false;
            bool rxEnabled1 = numLinks>1?rxSubSystemController.Links[1].IsEnabled:false;
            statusText.AppendFormat("  RxEnabled_0: " + (rxEnabled0 ? "enabled" : "disabled") + "  RxEnabled_1: " + (rxEnabled1 ? "enabled" : "disabled"));
            statusText.AppendLine();

            // Missing links report SyncState.NotEnabled instead of throwing on the index.
            var state0 = numLinks > 0 ? rxSubSystemController.Links[0].SyncState : SyncState.NotEnabled;
            var state1 = numLinks > 1 ? rxSubSystemController.Links[1].SyncState : SyncState.NotEnabled;
            statusText.AppendFormat("  Sync0: " + state0.ToString());
            statusText.AppendLine();
            statusText.AppendFormat("  Sync1: " + state1.ToString());
            statusText.AppendLine();

            return statusText.ToString();
        }

        #endregion IJESD204CoreInterfaceRx
    }
}
