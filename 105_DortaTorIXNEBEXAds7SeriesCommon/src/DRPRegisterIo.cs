namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// This class handles programming the processes that set the
    /// DRP registers (if any) for PLLs and transceivers used for Rx and Tx SerDes.
    /// </summary>
    public class DRPRegisterIo
    {
        IAds7FpgaRegIo regIo;

        public DRPRegisterIo(IAds7FpgaRegIo regIo)
        {
            this.regIo = regIo;
        }

        public void SetAllTransceiversDRPregister(int address, int value)
        {
            // Bit 8 of the address is shifted into bit 7 of this register alongside the low enable
            // bit. For example, address 0x1A8 gives 0x80 | 1 = 0x81.
            regIo.WriteRegister(FPGARegisterMap.FMC_JESD204.DRP_WEA.Address, (byte)((address >> 1) & 0x80 | 1));
            regIo.WriteRegister(FPGARegisterMap.FMC_JESD204.DRP_ADDR.Address, (byte)(address));
            regIo.WriteRegister(FPGARegisterMap.FMC_JESD204.DRP_WDATA0.Address, (byte)(value));
            regIo.WriteRegister(FPGARegisterMap.FMC_JESD204.DRP_WDATA1.Address, (byte)(value >> 8));
            // Writing 0xFF to the enable register starts the DRP write on the transceivers.
            regIo.WriteRegister(FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0xFF);
            int DRP_EN = 0xFFFF;
            // Polls until both enable bytes read zero. There is no timeout, so this call blocks
            // until the hardware clears them.
            while (DRP_EN > 0)
                DRP_EN = regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) | (regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.DRP_EN1.Address) << 8); //  poll 
        }
    }
}
