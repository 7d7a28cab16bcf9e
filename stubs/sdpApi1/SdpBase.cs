// Plain stand-in for sdpApi1.SdpBase (SDP API): one controller board and the calls made on it.
// No board is ever reached: the FPGA is reported missing (a warning, as the API reports a
// peripheral a board lacks), the board can't be locked, and every other call throws SdpApiErrEx.
using sdpApi1.Descriptor;
using sdpApi1.Enum;
using sdpApi1.Exceptions;
using sdpApi1.Peripherals;

namespace sdpApi1
{
    public class SdpBase : CsaController
    {
        public SdpBase()
        {
            SystemDescription = new SystemDesc();
        }

        public SystemDesc SystemDescription { get; private set; }

        public void newFpga(ref IFpga fpga)
        {
            throw new SdpApiWarnEx("No FPGA found on the controller board.", (int)SdpExceptionCode.ERR_DEV_NO_FPGA);
        }

        public void newSpi(SdpConnector connector, SpiSel spiSel, int wordSize, bool clockPolarity, bool clockPhase, bool lsbFirst, int clockFrequency, int frameFrequency, ref ISpi spi)
        {
            throw NotConnected();
        }

        public void newGpio(ref IGpio gpio)
        {
            throw NotConnected();
        }

        public void newI2c(SdpConnector connector, byte bus, byte slaveAddress, int sclFrequency, int timeout, ref II2c i2c)
        {
            throw NotConnected();
        }

        public void readFirmwareVersion(out int major, out int minor, out int maintenance, out int build, out string buildDate, out string buildTime)
        {
            throw NotConnected();
        }

        public void ControlInXfer(byte request, ushort value, ushort index, byte[] data, short length, int timeout)
        {
            throw NotConnected();
        }

        public void ControlOutXfer(byte request, ushort value, ushort index, byte[] data)
        {
            throw NotConnected();
        }

        public int flashLed1()
        {
            throw NotConnected();
        }

        public void resetAndDisconnect()
        {
            throw NotConnected();
        }

        /// <summary>
        /// Returns false: a board that isn't there can't be locked.
        /// </summary>
        public bool Lock(int timeout)
        {
            return false;
        }

        /// <summary>
        /// Releases what Lock took, which is nothing here.
        /// </summary>
        public void Unlock()
        {
        }

        public int userCmdU8(uint cmd, uint[] parameters, byte[] writeData, int readLength, out byte[] readData)
        {
            throw NotConnected();
        }

        public int userCmdU16(uint cmd, uint[] parameters, ushort[] writeData, int readLength, out ushort[] readData)
        {
            throw NotConnected();
        }

        public int programSdramChecked(string programFilePath, bool verify, out bool valid)
        {
            throw NotConnected();
        }

        internal static SdpApiErrEx NotConnected()
        {
            return new SdpApiErrEx("The controller board is not connected.", (int)SdpExceptionCode.ERR_DEV_NOT_CONNECTED);
        }
    }
}
