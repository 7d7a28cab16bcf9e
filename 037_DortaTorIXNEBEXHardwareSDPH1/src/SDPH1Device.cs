/*
 * Wraps a DeviceController opened on a device path and exposes FPGA register access, FPGA and
 * SDRAM programming, FMC voltage selection and data streaming for an SDP-H1 board. The constructor
 * calls Open, which builds the controller and Firmware, reprograms SDRAM behind a wait form when
 * the firmware minor version is not above 1, and throws if the check still fails. ReadRegister and
 * WriteRegister pack the address above a data field whose width is RegisterDataWidth, so that
 * width must match what the controller was told. The converter interface is created lazily from
 * the MODULE_ID register. Dispose waits on the lock-guarded ProgrammingSdRam flag before dropping
 * the controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
    public class SDPH1Device : IControllerDevice, IDisposable
    {
        /// <summary>
        /// Set in Open and set to null by Dispose; every controller-backed member dereferences it,
        /// so they fail after disposal.
        /// </summary>
        private DeviceController controller;
        private double dataClockFreq;
        private IConverterInterface converterInterface;
        private string devPath = string.Empty;
        private uint fmcSelect = 0x300;    // Address offset for fmcSelect
        private readonly object lockObject = new object();
        private bool programmingSdRam;
        /// <summary>
        /// Used as the shift and mask width in ReadRegister and WriteRegister; the
        /// RegisterDataWidth setter keeps the controller in step with it.
        /// </summary>
        private int registerDataWidth = 8;

        internal enum FMC_ModuleID
        {
            JESD204 = 1,
            LVDS = 2,
            CMOS = 3
        }

        public SDPH1Device(string devPath)
        {
            this.devPath = devPath;
            Open();
        }

        internal DebugStreamSettings DebugStreamSettings { get; } = new DebugStreamSettings();

        public string FriendlyName => "SDPH1";

        /// <summary>
        /// Always reads 1 and the setter discards the value.
        /// </summary>
        public int DeviceIndex
        {
            get { return 1; }
            set { }
        }

        public IHardwareFirmware Firmware { get; private set; }
        public string DevicePath => controller.DevicePath;
        public bool IsFpgaImageLoaded => controller.IsFpgaConfigLoaded();

        /// <summary>
        /// A new dictionary is built on every get, and its single "P1" entry queries the controller
        /// each time.
        /// </summary>
        public Dictionary<string, EvalBoardInfo> EvalBoardInfos => new Dictionary<string, EvalBoardInfo>
        {
            {"P1", Fmc1EvalBoardInfo}
        };

        public IConverterInterface ConverterInterface
        {
            get
            {

                // The interface is cached only on success; when the board reports JESD204 nothing
                // is stored, so every later get reads the register and throws again.
                if (converterInterface == null)
                {
                    // For the SDP-H1, we require the MODULE_ID register to be readable to determine LVDS or JESD. 
                    // If one then JESD. If it's anything else then LVDS.
                    if (ReadRegister((0x300 | FPGARegisterMap.FMC_LVDS.MODULE_ID.Address)) == (int)FMC_ModuleID.JESD204)
                        throw (new NotSupportedException("JESD interface not supported by the SDP-H1"));
                    converterInterface = new Lvds(this);
                }
                return converterInterface;
            }
        }

        /// <summary>
        /// Guarded by lockObject so that Dispose's polling loop sees a value set from another
        /// thread.
        /// </summary>
        public bool ProgrammingSdRam
        {
            get
            {
                lock (lockObject)
                {
                    return programmingSdRam;
                }
            }
            set
            {
                lock (lockObject)
                {
                    programmingSdRam = value;
                }
            }
        }

        /// <summary>
        /// Set to false at the start of Open and to true just before SDRAM reprogramming; nothing
        /// else in this class changes it.
        /// </summary>
        public bool ResetPending { get; private set; }

        public int RegisterDataWidth
        {
            get { return registerDataWidth; }
            set
            {
                // The controller is updated before the field, so if SetFpgaRegisterDataWidth
                // throws, the old width stays in use.
                switch (value)
                {
                    case (8):
                    case (16):
                        controller.SetFpgaRegisterDataWidth(value);
                        registerDataWidth = value;
                        break;
                    default:
                        throw (new ArgumentOutOfRangeException("Only 8-bit and 16-bit register data widths are supported."));
                }
            }
        }

        /// <summary>
        /// Queried from the controller on each access rather than cached; LoadFpgaImage reads it up
        /// to twice.
        /// </summary>
        internal EvalBoardInfo Fmc1EvalBoardInfo => controller.GetBoardInfoOnDefaultConnector();

        public IndividualUnitControl UnitControl()
        {
            return new IndividualUnitPlugin(this);
        }

        #region IDisposable overrides

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable overrides

        /// <summary>
        /// Bit 15 marks a read, and the address is shifted above the data field; with width 8,
        /// address 0x305 becomes 0x8305 &lt;&lt; 8 = 0x830500, and with width 16 it becomes
        /// 0x83050000.
        /// </summary>
        public uint ReadRegister(uint address)
        {
            uint[] data;
            controller.FpgaControl(new[] { ((address | 0x8000) << (registerDataWidth)) }, 1, out data);
            // Only the low RegisterDataWidth bits are returned.
            return (data[0] & ((1u << registerDataWidth) - 1));
        }

        /// <summary>
        /// Because &amp; binds tighter than |, only the value is masked; with width 8, address 0x12
        /// and value 0x1AB give 0x1200 | 0xAB = 0x12AB, and the 0x100 bit is dropped.
        /// </summary>
        public void WriteRegister(uint address, uint value)
        {
            uint[] dummy;
            // The value is masked to the register data width before it is packed under the shifted
            // address. Bit 15 is clear, so the word is a write.
            controller.FpgaControl(new[] { (address << (registerDataWidth) | value & ((1u << registerDataWidth) - 1)) }, 0, out dummy);
        }

        /// <summary>
        /// Matching is exact and case-sensitive; any other string, including null, falls to the
        /// default of 3.3 V.
        /// </summary>
        public void SetVoltage(string config)
        {
            Single vcmo_volt;

            switch (config)
            {
                case "LVCMOS-3.3V (DCO)":
                    vcmo_volt = 3.3f;
                    break;
                case "LVCMOS-3.3V":
                    vcmo_volt = 3.3f;
                    break;
                case "LVCMOS-3.3V (SMA)":
                    vcmo_volt = 3.3f;
                    break;
                case "LVCMOS-3.3V DDR":
                    vcmo_volt = 3.3f;
                    break;
                case "LVDS (DCO)":
                    vcmo_volt = 2.5f;
                    break;
                case "LVDS (DCO) Std":
                    vcmo_volt = 2.5f;
                    break;
                case "LVDS":
                    vcmo_volt = 2.5f;
                    break;
                case "LVCMOS-2.5V (DCO)":
                    vcmo_volt = 2.5f;
                    break;
                case "LVCMOS-2.5V":
                    vcmo_volt = 2.5f;
                    break;
                case "LVCMOS-2.5V (SMA)":
                    vcmo_volt = 2.5f;
                    break;
                case "LVCMOS-2.5V DDR":
                    vcmo_volt = 2.5f;
                    break;
                case "LVCMOS-1.8V (DCO)":
                    vcmo_volt = 1.8f;
                    break;
                case "LVCMOS-1.8V":
                    vcmo_volt = 1.8f;
                    break;
                case "LVCMOS-1.8V DDR":
                    vcmo_volt = 1.8f;
                    break;
                default:
                    vcmo_volt = 3.3f;
                    break;
            }

            controller.SetFMCVoltage(vcmo_volt);
        }

        /// <summary>
        /// Returns true only when ProgramFpga returns 0; any exception, including one from the
        /// board check, is traced and turned into false.
        /// </summary>
        public bool LoadFpgaImage(string fpgaImageFilePath)
        {
            var result = false;
            try
            {
                Assembly ixnebexAssembly = Assembly.GetEntryAssembly();

                // The eval board check is skipped only when the entry assembly is named
                // "IXNEBEXDownloader". A null entry assembly, as seen from unmanaged hosts, still
                // requires a connected DortaTor board.
                if ((ixnebexAssembly == null) || ((ixnebexAssembly != null) && (ixnebexAssembly.GetName().Name != "IXNEBEXDownloader")))
                {
                    if (Fmc1EvalBoardInfo == null || Fmc1EvalBoardInfo.Manufacturer != "DortaTor")
                    {
                        Trace.WriteLine("No DortaTor boards are connected! FPGA Configuration cannot continue.");
                        return false;
                    }
                }

                result = (controller.ProgramFpga(fpgaImageFilePath) == 0);
            }
            catch (Exception ex)
            {
                result = false;
                Trace.WriteLine("Async config download failed: " + ex.Message);
            }
            return result;
        }

        internal string GetFmc1BoardPartNumber()
        {
            return Fmc1EvalBoardInfo.PartNumber;
        }

        /// <summary>
        /// Only IOException and UnauthorizedAccessException from the firmware lookup are swallowed,
        /// leaving an empty path that is only traced; other exceptions reach the caller, which in
        /// Open is the constructor.
        /// </summary>
        internal void programSdram()
        {
            var firmwareFile = string.Empty;

            try
            {
                firmwareFile = this.FindFirmwarePath("SDP_Blackfin_Base.ldr.gz");
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }

            if (!string.IsNullOrEmpty(firmwareFile))
            {
                controller.ProgramSdram(firmwareFile);
            }
            else
            {
                Trace.WriteLine("SDP-H1 firmware was not found!");
            }
        }

        internal void FlashLed()
        {
            controller.FlashLed();
        }

        /// <summary>
        /// Requires Firmware to be set, which Open does before its first call.
        /// </summary>
        internal bool IsFirmwareVersionValid()
        {
            return Firmware.Version.Minor > 1;
        }

        /// <summary>
        /// When the debug stream is on, each call writes the bytes to a fresh stream that is
        /// disposed right away, and the same data is still sent to the FPGA; non-byte arrays are
        /// rejected only in that mode.
        /// </summary>
        internal void WriteData<T>(T[] data) where T : struct
        {
            if (this.DebugStreamSettings.UseDebugStream)
            {
                var byteData = data as byte[];
                if (byteData == null)
                {
                    throw new NotImplementedException("Debug Stream is only implemented for byte arrays!");
                }

                using (var fileStream = this.DebugStreamSettings.GetNewStream())
                {
                    fileStream.Write(byteData, 0, byteData.Length);
                }
            }

            controller.FpgaWriteFrom(data, 0);
        }

        /// <summary>
        /// Polls every 100 ms until no SDRAM programming is flagged, then drops the controller
        /// reference so later controller-backed calls fail.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                while (ProgrammingSdRam)
                {
                    Thread.Sleep(100);
                }
                controller = null;
            }
        }

        /// <summary>
        /// Order matters: Firmware reads through the controller, and the version check reads
        /// Firmware.
        /// </summary>
        private void Open()
        {
            ResetPending = false;

            controller = new DeviceController(devPath);

            Firmware = new Firmware(controller);

            if (!IsFirmwareVersionValid())
            {
                // The form is shown and refreshed so it paints before the blocking SDRAM
                // programming runs; the finally block closes it even if programming throws.
                Form_SDRAMdelay f = new Form_SDRAMdelay();
                try
                {
                    f.Show();
                    f.Refresh();

                    ResetPending = true;
                    programSdram();
                }
                finally
                {
                    f.Close();
                    f.Dispose();
                }
            }

            // The check is repeated after reprogramming; it fails the constructor if the version
            // is still not above 1, which also covers a firmware file that programSdram could not
            // find.
            if (!IsFirmwareVersionValid())
            {
                throw new Exception("SDP-H1 firmware version was incorrect after reprogramming the SDRAM");
            }

            try
            {
                DeviceIndex = 1;
            }
            catch (Exception)
            {
                // Any exception from the assignment disposes the device, leaving the controller
                // null.
                Dispose();
            }
        }

        public delegate void EvalBoardConnectedArgs(bool evalBoardConnected);
    }
}
