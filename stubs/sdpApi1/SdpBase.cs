// Plain stand-in for sdpApi1.SdpBase (SDP API): one controller board and the calls made on it.
// Without a unit (StandInUnit) no board is reached: the FPGA is reported missing (a warning, as
// the API reports a peripheral a board lacks), the board can't be locked, and every other call
// throws SdpApiErrEx. The unit that the stand-in lists answers them from what was written to it.
using System;
using sdpApi1.Descriptor;
using sdpApi1.Enum;
using sdpApi1.Exceptions;
using sdpApi1.Peripherals;

namespace sdpApi1
{
    public class SdpBase : CsaController
    {
        private readonly StandInUnit unit;

        public SdpBase()
        {
            SystemDescription = new SystemDesc();
        }

        internal SdpBase(StandInUnit unit)
        {
            this.unit = unit;
            SystemDescription = new SystemDesc(unit);
            DeviceInstancePath = unit.DevicePath;
            Vid = 0x0456;
            Pid = unit.Pid;
            DeviceNumber = 0;
        }

        internal StandInUnit Unit
        {
            get { return unit; }
        }

        public SystemDesc SystemDescription { get; private set; }

        public void newFpga(ref IFpga fpga)
        {
            if (unit == null)
            {
                throw new SdpApiWarnEx("No FPGA found on the controller board.", (int)SdpExceptionCode.ERR_DEV_NO_FPGA);
            }

            fpga = new StandInFpga(unit);
        }

        public void newAsyncParallel(ref IAsyncParallel asyncParallel)
        {
            if (unit == null)
            {
                throw NotConnected();
            }

            asyncParallel = new StandInAsyncParallel(unit);
        }

        public void newSpi(SdpConnector connector, SpiSel spiSel, int wordSize, bool clockPolarity, bool clockPhase, bool lsbFirst, int clockFrequency, int frameFrequency, ref ISpi spi)
        {
            if (unit == null)
            {
                throw NotConnected();
            }

            spi = new StandInSpi(unit, wordSize);
        }

        public void newGpio(ref IGpio gpio)
        {
            gpio = new StandInGpio(Board());
        }

        public void newI2c(SdpConnector connector, byte bus, byte slaveAddress, int sclFrequency, int timeout, ref II2c i2c)
        {
            if (unit == null)
            {
                throw NotConnected();
            }

            i2c = new StandInI2c(unit) { connector = connector, bus = bus, slaveAddress = slaveAddress, sclFrequency = sclFrequency };
        }

        public void readFirmwareVersion(out int major, out int minor, out int maintenance, out int build, out string buildDate, out string buildTime)
        {
            Board();
            major = unit.FirmwareVersion.Major;
            minor = unit.FirmwareVersion.Minor;
            maintenance = unit.FirmwareVersion.Build;
            build = unit.FirmwareVersion.Revision;
            buildDate = unit.FirmwareDate == DateTime.MinValue ? string.Empty : unit.FirmwareDate.ToString("MMM dd yyyy", System.Globalization.CultureInfo.InvariantCulture);
            buildTime = unit.FirmwareDate == DateTime.MinValue ? string.Empty : unit.FirmwareDate.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void ControlInXfer(byte request, ushort value, ushort index, byte[] data, short length, int timeout)
        {
            Board().VendorIn(request, index, data, length);
        }

        public void ControlOutXfer(byte request, ushort value, ushort index, byte[] data)
        {
            Board().VendorOut(request, value, index, data);
        }

        public int flashLed1()
        {
            Board();
            return 0;
        }

        public void resetAndDisconnect()
        {
            Board();
        }

        /// <summary>
        /// Returns false when no board is there: a board that isn't there can't be locked.
        /// </summary>
        public bool Lock(int timeout)
        {
            return unit != null;
        }

        /// <summary>
        /// Releases what Lock took, which is nothing here.
        /// </summary>
        public void Unlock()
        {
        }

        public int userCmdU8(uint cmd, uint[] parameters, byte[] writeData, int readLength, out byte[] readData)
        {
            readData = Board().UserCommand(cmd, writeData, readLength);
            return 0;
        }

        public int userCmdU16(uint cmd, uint[] parameters, ushort[] writeData, int readLength, out ushort[] readData)
        {
            readData = Board().UserCommand(cmd, writeData, readLength);
            return 0;
        }

        public int programSdramChecked(string programFilePath, bool verify, out bool valid)
        {
            Board();
            StandInUnit.RequireFile(programFilePath);
            valid = true;
            return 0;
        }

        internal StandInUnit Board()
        {
            if (unit == null)
            {
                throw NotConnected();
            }

            return unit;
        }

        internal static SdpApiErrEx NotConnected()
        {
            return new SdpApiErrEx("The controller board is not connected.", (int)SdpExceptionCode.ERR_DEV_NOT_CONNECTED);
        }
    }
}
