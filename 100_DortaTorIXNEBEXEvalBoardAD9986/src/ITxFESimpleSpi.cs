/*
 * Declares register-level SPI access: reading and writing a register by number, initialising the
 * SPI master, and choosing which device index is addressed.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    public interface ITxFESimpleSpi
    {
        uint ReadSpiReg(uint reg);
        void WriteSpiReg(uint reg, uint val);
        void InitSpiMaster();
        void SetActiveDevice(uint spiDeviceIdx);
    }
}
