// Plain stand-in for the peripheral interfaces of the SDP API (sdpApi1.Peripherals): the FPGA,
// SPI, I2C, ADC and asynchronous parallel ports of a controller board, with the members that the
// callers use. Only a connected board hands them out (SdpBase.newFpga and the like), so nothing
// here implements them.
using System.IO;

using sdpApi1.Enum;

namespace sdpApi1.Peripherals
{
    public interface IFpga
    {
        bool autoConfigVadj { get; set; }

        int fpgaControlSClk { get; set; }

        int ControlWordSize { get; set; }

        int ebiuAMBCTL0 { get; set; }

        void fpgaConfigStatus(ref bool configLoaded);

        void doAutoConfVadj();

        int programFpga(string programFilePath);

        int Control<T>(T[] writeData, int readLength, out T[] readData) where T : struct;

        int fpgaControl(uint[] writeData, int readLength, ref uint[] readData);

        int fpgaReadU16(int readLength, out ushort[] readData, int address);

        int fpgaReadTo<T>(int readLength, T[] readData, int address) where T : struct;

        void fpgaReadTo(long readLength, Stream target, int address);

        int fpgaWriteFrom<T>(T[] writeData, int address) where T : struct;

        void fpgaWriteFrom(long length, Stream source, int address);
    }

    /// <summary>
    /// FMC supply control of the FPGA, beside the public IFpga members.
    /// </summary>
    public interface IFpgaPrivileged
    {
        float GetFMCVadjConfig(SdpConnector connector);

        void doFMCVadjConfig(SdpConnector connector, float voltage);
    }

    /// <summary>
    /// The SDP support's 8-bit FPGA register access clocks 24-bit words through it.
    /// </summary>
    public interface ISpi
    {
        /// <summary>Clocks the words out and returns the words clocked back in.</summary>
        int writeRead(uint[] writeData, out uint[] readData);
    }

    /// <summary>
    /// The GPIO port of the SDP connector: a direction bit and a data bit per pin.
    /// </summary>
    public interface IGpio
    {
        int configOutput(byte pinMask);

        int configInput(byte pinMask);

        int dataWrite(byte data);

        int dataRead(out byte data);
    }

    public interface II2c
    {
        byte bus { get; set; }

        SdpConnector connector { get; set; }

        byte slaveAddress { get; set; }

        int sclFrequency { get; set; }

        bool repeatStart { get; set; }

        int write(byte[] writeData);

        int read(int readLength, out byte[] readData);

        int writeRead(byte[] writeData, int readLength, out byte[] readData);

        int readRegAddress8(byte regAddress, int readLength, out byte[] readData);
    }

    public interface IAdc
    {
        uint sampleRate { get; set; }

        byte channel { get; set; }

        int doAdcCapture(int sampleCount, ref ushort[] readData);
    }

    public interface IAsyncParallel
    {
        int wrRdPulseWidth { get; set; }

        int tCnvWait { get; set; }

        int nChannels { get; set; }

        bool intEnable { get; set; }

        int frequency { get; set; }

        int csPulseWidth { get; set; }

        int cnvstWidth { get; set; }

        bool cnvstPol { get; set; }

        bool cnvstEnable { get; set; }

        int addressIncr { get; set; }

        int write(ushort[] writeData, int address);

        int read(int readLength, ref ushort[] readData, int address);
    }
}
