/*
 * Wraps one USB controller board, found through SdpManager by its device instance path, and
 * exposes its control and bulk transfers, FPGA, I2C, FMC supply, EEPROM and flash or SDRAM
 * programming. The constructor classifies the board by its product ID and fixes the default
 * connector, FPGA control settings, endpoints and GPIF mode that later calls depend on. Static
 * members list supported boards and, after Init, turn SdpManager connect and disconnect events
 * into static events, adding the daughter board ID to evaluation board paths. Many instance calls
 * serialize on a private monitor, and several also take the device-level Lock around native calls.
 * BeginWrite keeps its packed buffers pinned in a queue that EndWrite empties once the transfer
 * completes.
 */
namespace DortaTor.IXNEBEX.HardwareControl
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.InteropServices;

    using DortaTor.Csa;
    using DortaTor.IPMI;

    using sdpApi1;
    using sdpApi1.IXNEBEX3;
    using sdpApi1.Enum;
    using sdpApi1.Exceptions;
    using sdpApi1.Generic;
    using sdpApi1.Peripherals;
    using sdpApi1.FX3;

    /// <summary>
    /// Thrown by I2cWriteRead and ProgramSdram when an SDP API call returns a code other than OK or
    /// yields no I2C object.
    /// </summary>
    public class SdpApiOperationException : Exception
    {
        public SdpApiOperationException(string message)
            : base(message)
        {
        }

        public SdpApiOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public SdpApiOperationException()
        {
        }
    }

    /// <summary>
    /// Signature of the static DeviceConnected and DeviceDisconnected events; devPath is the
    /// NUL-trimmed instance path, with "#" and a daughter board ID appended for Hsdac controllers.
    /// </summary>
    public delegate void UsbConnectionEvent(string devPath, SupportedController controllerType);

    /// <summary>
    /// Picks the I2C bus for I2cWriteRead on ADS7 boards. The member values (PMU 0, MISC 1) are not
    /// interface numbers: I2cWriteRead maps PMU to interface 1 and MISC to 0, and since Zero equals
    /// MISC and One equals PMU, the aliases take the same paths.
    /// </summary>
    public enum I2cBus
    {
        PMU,
        MISC,

        /// <summary>The buses by their I2C interface numbers, as the ADS7 drivers name them.</summary>
        Zero = MISC,
        One = PMU
    }

    /// <summary>
    /// Board kinds looked up from USB product IDs through SupportedControllerPids; Unknown stands
    /// for a PID with no entry. Each named member has its own distinct value.
    /// </summary>
    public enum SupportedController
    {
        Unknown = 0,

        IXNEBEX3 = 0x00000020,
        SDPH1 = 0x00000200,

        ADS7V1 = 0x00000400,
        ADS7V2 = 0x00001000,

        ADS8V1 = 0x00002000,
        ADS8V2 = 0x00008000,

        ADS9V1 = 0x00010000,
        ADS9V2 = 0x00020000,

        HsdacEvalBoard = 0x100000
    }

    public class DeviceController
    {
        // Vendor ID is manditory for all controller boards
        private const int RaldarenVid = 1110;

        /// <summary>
        /// Timeout handed to controller.Lock by the methods that take the device lock, and the
        /// default of Lock itself.
        /// </summary>
        private const int DefaultLockTimeout = 10000;

        /// <summary>
        /// Used as a byte count: the buffer size of both file streams and the chunk size of the
        /// gzip copy in ProgramFlash.
        /// </summary>
        private const int WordsPerBuffer = 4096;

        /// <summary>
        /// Only a device with vendor ID RaldarenVid and a PID in this table counts as supported.
        /// ADS8V1 and HsdacEvalBoard each have two PIDs. The list methods and the event handler
        /// index this table directly, and they reach that index only after IsDeviceSupported has
        /// confirmed the key exists.
        /// </summary>
        public static readonly Dictionary<int, SupportedController> SupportedControllerPids =
            new Dictionary<int, SupportedController>
                {
                    { 28722,    SupportedController.IXNEBEX3 },
                    { 46635,    SupportedController.SDPH1 },
                    { 46636,    SupportedController.ADS7V1 },
                    { 46637,    SupportedController.ADS7V2 },
                    { 46673,    SupportedController.ADS8V1 },
                    { 46691,    SupportedController.ADS8V1 },
                    { 46638,    SupportedController.ADS8V2 },
                    { 46639,    SupportedController.ADS9V1 },
                    { 46694,    SupportedController.ADS9V2 },
                    { 28708,    SupportedController.HsdacEvalBoard },
                    { 28713,    SupportedController.HsdacEvalBoard }
                };

        /// <summary>
        /// Static guard so Init subscribes to SdpManager.DeviceStateChanged only once.
        /// </summary>
        private static bool isNotInitialized = true;

        /// <summary>
        /// Set once in the constructor from the PID; it selects the connector, FPGA settings, I2C
        /// path, GPIF mode and flash programmer.
        /// </summary>
        private SupportedController controllerType;

        /// <summary>
        /// The SDP API device object; every hardware call goes through it or through the fpga and
        /// spi objects created from it.
        /// </summary>
        private SdpBase controller;

        /// <summary>
        /// Null when the board has no FPGA; the FPGA-dependent public methods then return false, 0
        /// or nothing, or throw InvalidOperationException.
        /// </summary>
        private IFpga fpga;

        /// <summary>
        /// Created only for ADS7V1, ADS7V2 and SDPH1 boards.
        /// </summary>
        private ISpi spi;

        /// <summary>
        /// Connector whose Vadj and EEPROM the default-connector methods address; NONE for
        /// IXNEBEX3, evaluation boards and unknown boards.
        /// </summary>
        private SdpConnector defaultConnector;

        /// <summary>
        /// Monitor that serializes calls on this instance. It is separate from the device-level
        /// Lock and Unlock, and methods that use both take the monitor first.
        /// </summary>
        private object lockObject;

        /// <summary>
        /// Native device number passed to the CsaImports calls; -1 until the constructor reads
        /// controller.DeviceNumber.
        /// </summary>
        private int devNum;

        /// <summary>
        /// Buffers of started writes, pinned until their transfer is done.
        /// </summary>
        private Queue<GCHandle> pendingWrites = new Queue<GCHandle>();

        /// <summary>
        /// If SdpManager lists no device with this path, a new SdpBase is used instead, and its PID
        /// then decides the type, giving Unknown when the PID is absent from the table. Only the
        /// no-FPGA warning is swallowed while the FPGA is created, so other SDP warnings and errors
        /// escape the constructor.
        /// </summary>
        public DeviceController(string deviceUsbPath)
        {
            lockObject = new object();
            devNum = -1;

            DevicePath = string.Empty;

            DevicePath = deviceUsbPath;

            // The as cast yields null when the matching entry is not an SdpBase, which also leads
            // to the fallback below.
            controller = SdpManager.DeviceList.FirstOrDefault(d => d.DeviceInstancePath == deviceUsbPath) as SdpBase;

            if (controller == null)
            {
                controller = new SdpBase();
            }

            devNum = controller.DeviceNumber;

            // A PID outside the table gives Unknown, which later means connector NONE and
            // SdpReserved for flashing.
            controllerType = SupportedControllerPids.ContainsKey(controller.Pid)
                                 ? SupportedControllerPids[controller.Pid]
                                 : SupportedController.Unknown;

            // SDPH1 and ADS7 boards use the SCA connector, ADS8 and ADS9 boards use FMC1, and
            // every other type gets NONE.
            switch (controllerType)
            {
                case SupportedController.SDPH1:
                case SupportedController.ADS7V1:
                case SupportedController.ADS7V2:
                    defaultConnector = SdpConnector.SCA;
                    break;

                case SupportedController.ADS8V1:
                case SupportedController.ADS8V2:
                case SupportedController.ADS9V1:
                case SupportedController.ADS9V2:
                    defaultConnector = SdpConnector.FMC1;
                    break;

                case SupportedController.Unknown:
                case SupportedController.IXNEBEX3:
                case SupportedController.HsdacEvalBoard:
                default:
                    defaultConnector = SdpConnector.NONE;
                    break;
            }

            // these will throw if the particular peripheral is not found but there may be other valid ones, so we force and eat the exceptions
            try
            {
                controller.newFpga(ref fpga);
            }
            catch (SdpApiWarnEx x)
            {
                // Any other warning code is rethrown; after the tolerated one, fpga stays null.
                if (x.ErrorCode != (int)SdpExceptionCode.ERR_DEV_NO_FPGA)
                {
                    throw;
                }
            }

            if (fpga != null)
            {
                // Lets the API set the FMC Vadj automatically; SetFMCVoltage turns this off again.
                fpga.autoConfigVadj = true;

                if (controllerType == SupportedController.ADS7V1
                    || controllerType == SupportedController.ADS7V2
                    || controllerType == SupportedController.SDPH1)
                {
                    // ADS7 and SDPH1 boards get fpgaControlSClk 10000000 and 24-bit control words;
                    // SetFpgaRegisterDataWidth can change the word size later.
                    fpga.fpgaControlSClk = 10000000;
                    fpga.ControlWordSize = 24;

                    if (controllerType == SupportedController.ADS7V1
                        || controllerType == SupportedController.ADS7V2)
                    {
                        // ADS7 boards also get this EBIU setting; unchecked lets a constant above
                        // int.MaxValue be stored as its two's-complement int.
                        fpga.ebiuAMBCTL0 = unchecked((int)0x88170000);
                    }
                }
            }

            if (controllerType == SupportedController.ADS7V1
                || controllerType == SupportedController.ADS7V2
                || controllerType == SupportedController.SDPH1)
            {
                // The SPI object for these three board types is opened on the DIFFERENTIAL
                // connector with the default select.
                controller.newSpi(SdpConnector.DIFFERENTIAL, SpiSel.DEFAULT, 24, false, false, false, 10000000, 0, ref spi);
            }

            // Endpoint activation and the GPIF mode act only on ADS8-family types, and they run
            // after the FPGA has been created.
            ActivateRequiredEndPoints();

            SetFpgaGpifMode();
        }

        /// <summary>
        /// Raised only from the SdpManager state-change handler, so nothing fires before Init;
        /// being static, each subscriber hears about every supported device.
        /// </summary>
        public static event UsbConnectionEvent DeviceConnected;

        public static event UsbConnectionEvent DeviceDisconnected;

        // ReSharper disable once InconsistentNaming
        public string DevicePath { get; }

        /// <summary>
        /// Must be called before DeviceConnected or DeviceDisconnected can fire; repeated calls do
        /// nothing.
        /// </summary>
        public static void Init()
        {
            if (isNotInitialized)
            {
                SdpManager.DeviceStateChanged += SdpManager_DeviceStateChanged;
                isNotInitialized = false;
            }
        }

        /// <summary>
        /// Refreshes the SdpManager list and returns the instance path of every supported device in
        /// it, controller and evaluation boards alike.
        /// </summary>
        public static string[] ListAllDevices()
        {
            var list = new List<string>();

            SdpManager.refreshDevices();
            // loop all known devices, which may not be OPEN (open devices are removed from this list)
            foreach (var dev in SdpManager.DeviceList.Where(d => IsDeviceSupported(d.Vid, d.Pid)))
            {
                list.Add(dev.DeviceInstancePath);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Like ListAllDevices but leaves out evaluation boards; IsDeviceSupported runs first, so
        /// the table is only indexed for known PIDs.
        /// </summary>
        public static IEnumerable<string> ListControllerBoards()
        {
            var list = new List<string>();

            SdpManager.refreshDevices();
            // loop all known devices, which may not be OPEN (open devices are removed from this list)
            foreach (var dev in SdpManager.DeviceList.Where(d => IsDeviceSupported(d.Vid, d.Pid) && SupportedControllerPids[d.Pid] != SupportedController.HsdacEvalBoard))
            {
                list.Add(dev.DeviceInstancePath);
            }

            return list;
        }

        /// <summary>
        /// Returns one "path#id" entry per evaluation board, the same form the connect handler
        /// builds. When there is no daughter board the name is null and interpolates to nothing,
        /// giving "path#".
        /// </summary>
        public static IEnumerable<string> ListEvalBoards()
        {
            var list = new List<string>();

            SdpManager.refreshDevices();
            // loop all known devices, which may not be OPEN (open devices are removed from this list)
            foreach (var dev in SdpManager.DeviceList.Where(d => IsDeviceSupported(d.Vid, d.Pid) && SupportedControllerPids[d.Pid] == SupportedController.HsdacEvalBoard))
            {
                var sdpBase = (SdpBase)dev;
                // Rereads the board description so DaughterBoards reflects what is fitted now.
                sdpBase.SystemDescription.Refresh();
                if (StartUpOverrides.ForceDetect)
                {
                    list.Add($"{dev.DeviceInstancePath}#{StartUpOverrides.ForceDetectBoardId}");
                }
                else
                {
                    list.Add($"{dev.DeviceInstancePath}#{sdpBase.SystemDescription.DaughterBoards.FirstOrDefault()?.Name}");
                }
            }

            return list;
        }

        /// <summary>
        /// The vendor ID must equal RaldarenVid and the PID must be a key of
        /// SupportedControllerPids.
        /// </summary>
        private static bool IsDeviceSupported(int vid, int pid)
        {
            return vid == RaldarenVid && SupportedControllerPids.ContainsKey(pid);
        }

        /// <summary>
        /// Takes the device lock around the timeout change, passing the same second argument, 1,
        /// that Read, BeginWrite and EndWrite pass.
        /// </summary>
        public void SetTransferTimeout(int milliseconds)
        {
            try
            {
                Lock(DefaultLockTimeout);
                CsaImports.SetXferTimeout(devNum, 1, milliseconds);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Holds only the monitor, not the device lock, while CsaImports fills the serial number
        /// for devNum.
        /// </summary>
        public string GetSerialNumber()
        {
            lock (lockObject)
            {
                string result;
                CsaImports.GetDevInfo(devNum, CsaDevInfo.SERIAL_NUMBER, out result);

                return result;
            }
        }

        /// <summary>
        /// Returns false when the joined date and time text does not parse, leaving buildDateTime
        /// at DateTime.MinValue; version is filled from the four numeric parts either way.
        /// </summary>
        public bool GetFirmwareInfo(out Version version, out DateTime buildDateTime)
        {
            lock (lockObject)
            {
                int major, minor, maintenance, build;
                string buildDate, buildTime;

                controller.readFirmwareVersion(out major, out minor, out maintenance, out build, out buildDate, out buildTime);
                // Date and time are joined with a space, e.g. "Jan 05 2020" + "10:15:00", and
                // parsed with the invariant culture.
                var result = DateTime.TryParse($"{buildDate} {buildTime}", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out buildDateTime);
                version = new Version(major, minor, maintenance, build);

                return result;
            }
        }

        /// <summary>
        /// Sends a control IN request and returns a length-byte array. Any failure, including not
        /// getting the device lock within DefaultLockTimeout, is traced and answered with a new
        /// one-byte zero array instead of an exception.
        /// </summary>
        public byte[] ReadDataFromDevice(byte request, ushort wValue, ushort wIndex, short length)
        {
            lock (lockObject)
            {
                var returnArray = new byte[length];

                try
                {
                    if (!Lock(DefaultLockTimeout))
                    {
                        throw new Exception("Unable to lock device");
                    }

                    controller.ControlInXfer(request, wValue, wIndex, returnArray, length, 0);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Error in ControlIn: {ex.Message}");
                    returnArray = new byte[1];
                }
                finally
                {
                    Unlock();
                }

                return returnArray;
            }
        }

        /// <summary>
        /// Sends a control OUT request with optional data; exceptions from the lock or the transfer
        /// are traced and swallowed, so the caller never sees a failure.
        /// </summary>
        public void WriteDataToDevice(byte request, ushort wValue, ushort wIndex, byte[] data = null)
        {
            try
            {
                Lock(DefaultLockTimeout);
                controller.ControlOutXfer(request, wValue, wIndex, data);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error in ControlOut(second): {ex}");
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Returns the API result code unchanged.
        /// </summary>
        public int FlashLed()
        {
            lock (lockObject)
            {
                return controller.flashLed1();
            }
        }

        /// <summary>
        /// False both when the FPGA reports no loaded configuration and when the board has no FPGA.
        /// </summary>
        public bool IsFpgaConfigLoaded()
        {
            var result = false;
            lock (lockObject)
            {
                if (fpga != null)
                {
                    fpga.fpgaConfigStatus(ref result);
                }
            }

            return result;
        }

        /// <summary>
        /// Holds the monitor so no other monitored call on this instance overlaps the reset.
        /// </summary>
        public void ResetBoard()
        {
            lock (lockObject)
            {
                controller.resetAndDisconnect();
            }
        }

        /// <summary>
        /// Runs the API's automatic Vadj configuration; SDP errors are traced and give false, while
        /// other exceptions propagate.
        /// </summary>
        public bool TurnOnFmcSupplies()
        {
            if (fpga == null)
            {
                return false;
            }

            lock (lockObject)
            {
                try
                {
                    fpga.doAutoConfVadj();
                    return true;
                }
                catch (SdpApiErrEx ex)
                {
                    Trace.WriteLine(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Switches the FMC supply off: its Vadj is set to 0 V, which also stops it being set
        /// automatically.
        /// </summary>
        public void TurnOffFmcSupplies()
        {
            SetFMCVoltage(0);
        }

        /// <summary>
        /// Reads the Vadj setting of defaultConnector through the privileged FPGA interface;
        /// returns 0 when there is no FPGA.
        /// </summary>
        public float GetFMCVoltage()
        {
            if (fpga == null)
            {
                return 0;
            }

            lock (lockObject)
            {
                return (fpga as IFpgaPrivileged).GetFMCVadjConfig(defaultConnector);
            }
        }

        /// <summary>
        /// Applies the voltage to defaultConnector only; with no FPGA the call does nothing.
        /// </summary>
        public void SetFMCVoltage(float voltage)
        {
            if (fpga == null)
            {
                return;
            }

            lock (lockObject)
            {
                // this method also disables autoConfigVadj, so we need to force this to go true if want fmc power on automatically
                fpga.autoConfigVadj = false;
                (fpga as IFpgaPrivileged).doFMCVadjConfig(defaultConnector, voltage);
            }
        }

        /// <summary>
        /// Blocking bulk read of count bytes into a new array; the array is always count bytes long
        /// and any result other than OK throws.
        /// </summary>
        public byte[] Read(int count)
        {
            lock (lockObject)
            {
                if (count < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(count), "The number of bytes to read must be strictly positive");
                }

                SdpErr returnCode;
                GCHandle dataHandle = default(GCHandle);
                IntPtr bufferAddress;
                var transferCount = 0;
                var data = new byte[count];

                // Pinned so the GC cannot move the array while the native call writes into it.
                dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
                bufferAddress = dataHandle.AddrOfPinnedObject();

                Lock(DefaultLockTimeout);

                returnCode = CsaImports.XferIn(devNum, 1, bufferAddress, count, ref transferCount);

                Unlock();

                dataHandle.Free();

                if (returnCode != SdpErr.OK)
                {
                    throw new Exception("Read error: " + returnCode);
                }

                return data;
            }
        }

        /// <summary>
        /// Packs count bytes from buffer[offset] into 32-bit words and starts an OUT transfer
        /// without waiting for it. Example: count 6 needs 2 words, but the array holds at least
        /// 128, so bytes 0x11 0x22 0x33 0x44 0x55 0x66 become 0x44332211 and 0x00006655 followed by
        /// 126 zero words; only the 6 bytes are passed as the count.
        /// </summary>
        public void BeginWrite(byte[] buffer, int offset, int count)
        {
            SdpErr returnCode;

            var dataHandle = default(GCHandle);
            var waitCount = 0;

            // At least 128 words; when count is not a multiple of 4, the high bytes of the last
            // word stay zero.
            var packedData = new uint[Math.Max(128, (int)Math.Ceiling(count / 4.0))];
            for (var sourceIndex = 0; sourceIndex < count; ++sourceIndex)
            {
                // 4 bytes per 32-bit int in the array, bytes are packed LSB to MSB
                packedData[sourceIndex / 4] = packedData[sourceIndex / 4] | (uint)(buffer[sourceIndex + offset] << ((sourceIndex % 4) * 8));
            }

            // Pinning fixes the address handed to StartXferOut; the catch below frees the handle
            // on error, otherwise BeginWrite or EndWrite frees it later.
            dataHandle = GCHandle.Alloc(packedData, GCHandleType.Pinned);

            try
            {
                var bufferAddress = dataHandle.AddrOfPinnedObject();
                returnCode = CsaImports.StartXferOut(devNum, 1, bufferAddress, count);

                // has Write() been called before and EndWrite() not called to wait for it to complete?
                if (returnCode == SdpErr.ERR_XFER_IN_PROGRESS)
                {
                    // flush out the current write, should take less than 1 second
                    returnCode = CsaImports.WaitXferOut(devNum, 1, 1000, ref waitCount);

                    // If the earlier transfer does not finish within the 1000 wait, BeginWrite
                    // throws and the catch frees this call's buffer.
                    if (returnCode != SdpErr.OK)
                    {
                        throw new Exception("StartXferOut Error with WaitXferOut: " + returnCode + " " + CsaImports.GetErrorString(returnCode));
                    }

                    // the flushed write is done, so its buffer is released
                    if (pendingWrites.Count > 0)
                    {
                        pendingWrites.Dequeue().Free();
                    }

                    // retry the operation
                    returnCode = CsaImports.StartXferOut(devNum, 1, bufferAddress, count);

                    // As on the first attempt, ERR_XFER_COMPLETE from the start call counts as
                    // success.
                    if (returnCode != SdpErr.OK && returnCode != SdpErr.ERR_XFER_COMPLETE)
                    {
                        throw new Exception("StartXferOut Error after WaitXferOut: " + returnCode + " " + CsaImports.GetErrorString(returnCode));
                    }
                }
                else
                {
                    if (returnCode != SdpErr.OK && returnCode != SdpErr.ERR_XFER_COMPLETE)
                    {
                        throw new Exception("StartXferOut Error: " + returnCode + " " + CsaImports.GetErrorString(returnCode));
                    }
                }
            }
            catch (Exception)
            {
                // Frees only this call's handle; handles already queued stay pinned for EndWrite.
                dataHandle.Free();
                throw;
            }

            // The started transfer reads from the buffer, so it stays pinned until EndWrite.
            pendingWrites.Enqueue(dataHandle);

            packedData = null;
            GC.Collect();
        }

        /// <summary>
        /// Waits in 1 s slices until completion; loops indefinitely while the wait keeps returning
        /// OK. The buffers of the completed writes are then released.
        /// </summary>
        public void EndWrite()
        {
            SdpErr retVal;
            int xferCount = 0;

            while (true)
            {
                retVal = CsaImports.WaitXferOut(devNum, 1, 1000, ref xferCount);

                if (retVal != SdpErr.OK && retVal != SdpErr.ERR_XFER_COMPLETE)
                {
                    throw new Exception(retVal.ToString());
                }

                if (retVal == SdpErr.ERR_XFER_COMPLETE)
                {
                    break;
                }
            }

            // Every queued buffer belonged to a transfer that is now done, so all of them are
            // unpinned, not only the oldest.
            while (pendingWrites.Count > 0)
            {
                pendingWrites.Dequeue().Free();
            }
        }

        /// <summary>
        /// Device-level lock of the SDP API, separate from the instance monitor; ReadDataFromDevice
        /// treats a false result as failing to lock. Each successful Lock is paired with an Unlock.
        /// </summary>
        public bool Lock(int timeout = DefaultLockTimeout)
        {
            return controller.Lock(timeout);
        }

        public void Unlock()
        {
            controller.Unlock();
        }

        /// <summary>
        /// Passes straight through to the API user command; neither the monitor nor the device lock
        /// is taken.
        /// </summary>
        public int ExecuteUserCommandU8(uint cmd, uint[] parameters, byte[] writeData, int readLength, out byte[] readData)
        {
            return controller.userCmdU8(cmd, parameters, writeData, readLength, out readData);
        }

        /// <summary>
        /// Same as ExecuteUserCommandU8 but with 16-bit write and read data.
        /// </summary>
        public int ExecuteUserCommandU16(uint cmd, uint[] parameters, ushort[] writeData, int readLength, out ushort[] readData)
        {
            return controller.userCmdU16(cmd, parameters, writeData, readLength, out readData);
        }

        /// <summary>
        /// Only ADS7 boards are supported. Null or no writeData means read-only; readCount 0 means
        /// write-only and returns null.
        /// </summary>
        public byte[] I2cWriteRead(I2cBus i2cBus, uint slaveAddress, uint readCount, bool repeatedStart, params byte[] writeData)
        {
            lock (lockObject)
            {
                II2c i2c = null;

                if (controllerType == SupportedController.ADS7V2)
                {
                    // On ADS7V2, PMU maps to interface 1 and MISC (also Zero) to 0, and the device
                    // is opened directly at the caller's address.
                    var i2cNum = (byte)(i2cBus == I2cBus.PMU ? 1 : 0);
                    controller.newI2c(SdpConnector.PERIPHERAL, i2cNum, (byte)slaveAddress, 100, 50, ref i2c);
                }
                else if (controllerType == SupportedController.ADS7V1)
                {
                    // On ADS7V1, the switch at 0x70 on interface 0 is opened and given one
                    // selection byte, 4 for PMU and 8 for MISC, and then the same object is
                    // pointed at the target address. A failed switch write is traced and returns
                    // null rather than throwing.
                    controller.newI2c(SdpConnector.ANY, 0, 0x70, 100, 50, ref i2c);
                    var configs = new byte[1];
                    switch (i2cBus)
                    {
                        case I2cBus.PMU:
                            configs[0] = 4;
                            break;

                        case I2cBus.MISC:
                            configs[0] = 8;
                            break;
                    }

                    if (i2c.write(configs) != (int)SdpErr.OK)
                    {
                        Trace.WriteLine("Error configuring i2c switch");
                        return null;
                    }

                    // The cast keeps only the low 8 bits, so 0x150 becomes 0x50.
                    i2c.slaveAddress = (byte)slaveAddress;
                }
                else
                {
                    throw new NotSupportedException("This controller board does not support this feature");
                }

                if (i2c == null)
                {
                    throw new SdpApiOperationException("Something went wrong with I2C operation");
                }

                // Set before both the read-only path and the write-then-read path below.
                i2c.repeatStart = repeatedStart;

                if (writeData == null || writeData.Length == 0)
                {
                    if (i2c.read((int)readCount, out var readData) != (int)SdpErr.OK)
                    {
                        throw new SdpApiOperationException("Something went wrong with I2C operation");
                    }

                    return readData;
                }
                else
                {
                    if (readCount == 0)
                    {
                        // write only operation
                        if (i2c.write(writeData) != (int)SdpErr.OK)
                        {
                            throw new SdpApiOperationException("Something went wrong with I2C operation");
                        }

                        return null;
                    }
                    else
                    {
                        // write then read operation
                        if (i2c.writeRead(writeData, (int)readCount, out var readData) != (int)SdpErr.OK)
                        {
                            throw new SdpApiOperationException("Something went wrong with I2C operation");
                        }
                        return readData;
                    }
                }
            }
        }

        /// <summary>
        /// Programs the FPGA from the file and returns what programFpga returns; the monitor is not
        /// taken.
        /// </summary>
        public int ProgramFpga(string programFilePath)
        {
            if (fpga == null)
            {
                throw new InvalidOperationException("Programming FPGA is not supported by this controller");
            }

            return fpga.programFpga(programFilePath);
        }

        /// <summary>
        /// Only a controller that implements IFx3PsuControl can report carrier supply voltages; any
        /// other throws before the monitor is taken.
        /// </summary>
        public ushort[] GetCarrierVoltages()
        {
            if (!(controller is IFx3PsuControl controllerWithPsu))
            {
                throw new InvalidOperationException("This controller does not support this method");
            }

            lock (lockObject)
            {
                return controllerWithPsu.ReadPowerSupplyVoltages();
            }
        }

        /// <summary>
        /// Reads the FRU EEPROM of the daughter board on defaultConnector. A missing board gives an
        /// empty FRU_Data, and any exception is traced, keeping the fields set so far, so a partly
        /// filled result can come back. A forced board ID replaces the part number.
        /// </summary>
        public EvalBoardInfo GetBoardInfoOnDefaultConnector()
        {
            lock (lockObject)
            {
                var result = new EvalBoardInfo();

                try
                {
                    controller.SystemDescription.Refresh();
                    var frudata = controller.SystemDescription.DaughterBoards.FirstOrDefault(b => b.ConnectorPath == defaultConnector)?.EepromContents as FRU_Data ?? new FRU_Data();
                    result.PartNumber = StartUpOverrides.ForceDetect ? StartUpOverrides.ForceDetectBoardId : frudata.BoardInfoArea.BoardPartNumber;
                    result.Revision = frudata.BoardInfoArea.PCBRev;
                    result.ManufacturingDate = frudata.BoardInfoArea.MfgDateTime;
                    result.Manufacturer = frudata.BoardInfoArea.BoardManufacturer;
                    result.SerialNumber = frudata.BoardInfoArea.BoardSerialNumber;
                }
                catch
                {
                    Trace.WriteLine("Error while trying to get first FMC1 eeprom");
                }

                return result;
            }
        }

        /// <summary>
        /// Same as GetBoardInfoOnDefaultConnector but for the board on FMC2; it fills only part
        /// number, revision and date, and it ignores the forced board ID.
        /// </summary>
        public EvalBoardInfo GetBoardInfoOnFMC2()
        {
            lock (lockObject)
            {
                var result = new EvalBoardInfo();

                try
                {
                    controller.SystemDescription.Refresh();
                    var frudata = controller.SystemDescription.DaughterBoards.FirstOrDefault(b => b.ConnectorPath == SdpConnector.FMC2)?.EepromContents as FRU_Data ?? new FRU_Data();
                    result.PartNumber = frudata.BoardInfoArea.BoardPartNumber;
                    result.Revision = frudata.BoardInfoArea.PCBRev;
                    result.ManufacturingDate = frudata.BoardInfoArea.MfgDateTime;
                }
                catch
                {
                    Trace.WriteLine("Error while trying to get first FMC2 eeprom");
                }

                return result;
            }
        }

        /// <summary>
        /// Writes the array to FPGA memory at address under the monitor; with no FPGA it throws.
        /// </summary>
        public int FpgaWriteFrom<T>(T[] writeData, int address = 0) where T : struct
        {
            if (fpga == null)
            {
                throw new InvalidOperationException("Method not supported by this controller");
            }

            lock (lockObject)
            {
                return fpga.fpgaWriteFrom(writeData, address);
            }
        }

        /// <summary>
        /// Allocates readData with readLength elements and lets fpgaReadTo fill it from
        /// readAddress, returning its result.
        /// </summary>
        public int FpgaRead<T>(int readLength, out T[] readData, int readAddress = 0) where T : struct
        {
            if (fpga == null)
            {
                throw new InvalidOperationException("Method not supported by this controller");
            }

            readData = new T[readLength];
            lock (lockObject)
            {
                return fpga.fpgaReadTo(readLength, readData, readAddress);
            }
        }

        /// <summary>
        /// Exchanges control words with the FPGA, whose word size comes from the constructor or
        /// SetFpgaRegisterDataWidth.
        /// </summary>
        public int FpgaControl(uint[] writeData, int readLength, out uint[] readData)
        {
            if (fpga == null)
            {
                throw new InvalidOperationException("Method not supported by this controller");
            }

            lock (lockObject)
            {
                return fpga.Control(writeData, readLength, out readData);
            }
        }

        /// <summary>
        /// Any result other than OK becomes an SdpApiOperationException.
        /// </summary>
        public void ProgramSdram(string programFilePath)
        {
            int returnCode = controller.programSdramChecked(programFilePath, false, out bool valid);
            if (returnCode != (int)SdpErr.OK)
            {
                throw new SdpApiOperationException($"Unspecified error occured during SDRAM programming");
            }
        }

        /// <summary>
        /// A file whose extension matches ".gz" under EqualsIgnoreCase is first inflated to a temp
        /// file in WordsPerBuffer chunks, and that path is programmed instead. The finally block
        /// deletes the temp file whether programming returns or throws.
        /// </summary>
        public int ProgramFlash(string programFilePath, bool reboot = true, bool reconnect = true)
        {
            var tempFilePath = string.Empty;

            try
            {
                if (Path.GetExtension(programFilePath).EqualsIgnoreCase(".gz"))
                {
                    tempFilePath = Path.GetTempFileName();

                    using (var gzip = new GZipStream(new FileStream(programFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, WordsPerBuffer), CompressionMode.Decompress))
                    using (var writeStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, WordsPerBuffer))
                    {
                        var buffer = new byte[WordsPerBuffer];
                        var bytesRead = gzip.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            writeStream.Write(buffer, 0, bytesRead);
                            bytesRead = gzip.Read(buffer, 0, buffer.Length);
                        }
                    }

                    programFilePath = tempFilePath;
                }

                // The flash programmer follows the board type: ADS8 and ADS9 boards use
                // FX3Reserved, IXNEBEX3 uses Ixnebex3Reserved, and every other type, Unknown
                // included, falls through to SdpReserved.
                if (controllerType == SupportedController.ADS8V1
                    || controllerType == SupportedController.ADS8V2
                    || controllerType == SupportedController.ADS9V1
                    || controllerType == SupportedController.ADS9V2)
                {
                    return new FX3Reserved(controller, "<fx3-reserved-access-key>").UpdateFlash(programFilePath, reboot, reconnect);
                }

                if (controllerType == SupportedController.IXNEBEX3)
                {
                    return new Ixnebex3Reserved(controller, "<ixnebex3-reserved-access-key>").UpdateFlash(programFilePath, reboot, reconnect);
                }

                return new SdpReserved(controller, "<sdp-reserved-access-key>").UpdateFlash(programFilePath, reboot, reconnect);
            }
            finally
            {
                if (!string.IsNullOrEmpty(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Width 16 sets 32-bit control words and any other width sets 24; no FPGA means this
        /// returns.
        /// </summary>
        public void SetFpgaRegisterDataWidth(int registerDataWidth)
        {
            if (fpga == null)
            {
                // no fpga? There is no control word size to set
                return;
            }

            if (registerDataWidth == 16)
            {
                // 16 bit registers?
                fpga.ControlWordSize = 32;
            }
            else
            {
                fpga.ControlWordSize = 24;
            }
        }

        /// <summary>
        /// Reacts only to CONNECTED and DISCONNECTED events from supported devices and re-raises
        /// them as the static events, with the board kind taken from the PID table.
        /// </summary>
        private static void SdpManager_DeviceStateChanged(CsaController source, CsaDevEvt eventType)
        {
            if (eventType == CsaDevEvt.DISCONNECTED || eventType == CsaDevEvt.CONNECTED)
            {
                if (IsDeviceSupported(source.Vid, source.Pid))
                {
                    // Leading and trailing NUL characters are removed from the instance path
                    // before it is reported.
                    var devPath = source.DeviceInstancePath.Trim('\0');

                    if (source.ControllerType == GenericController.Hsdac)
                    {
                        // include daughter part number in the device path, eg. "\\?\USB#VID_0456&PID_B734#000000000000#63877f09-a790-11d4-a5f9-00902778e44f#AD9208-FMCEVALZ"
                        var sdpBase = source as SdpBase;
                        // Only a connect event refreshes the description; on a disconnect, the
                        // daughter board name comes from the description read earlier.
                        if (eventType == CsaDevEvt.CONNECTED)
                        {
                            sdpBase.SystemDescription.Refresh();
                        }
                        if (StartUpOverrides.ForceDetect)
                        {
                            devPath = $"{devPath}#{StartUpOverrides.ForceDetectBoardId}";
                        }
                        else
                        {
                            devPath = $"{devPath}#{sdpBase.SystemDescription.DaughterBoards.FirstOrDefault()?.Name ?? string.Empty}";
                        }
                    }

                    if (eventType == CsaDevEvt.DISCONNECTED)
                    {
                        DeviceDisconnected?.Invoke(devPath, SupportedControllerPids[source.Pid]);
                    }
                    else if (eventType == CsaDevEvt.CONNECTED)
                    {
                        DeviceConnected?.Invoke(devPath, SupportedControllerPids[source.Pid]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the GPIF mode only when the FPGA is an IADS8Fpga: ADS8V1 gets 10-bit CMOS and
        /// ADS9V1 or ADS9V2 gets 12-bit CMOS, while ADS8V2 and other types are left unchanged.
        /// </summary>
        private void SetFpgaGpifMode()
        {
            fpga.RunIfType<IADS8Fpga>(fx3Fpga =>
            {
                if (controllerType == SupportedController.ADS8V1)
                {
                    fx3Fpga.SetGpifMode(GpifMode.ADS8_10BIT_CMOS);
                }
                else if (controllerType == SupportedController.ADS9V1
                         || controllerType == SupportedController.ADS9V2)
                {
                    fx3Fpga.SetGpifMode(GpifMode.ADS9_12BIT_CMOS);
                }
            });
        }

        /// <summary>
        /// Activates endpoints only when the controller is an ADS8V1Base.
        /// </summary>
        private void ActivateRequiredEndPoints()
        {
            controller.RunIfType<ADS8V1Base>(ctr => ctr.ActivateEndpoints(5000, false));
        }
    }
}
