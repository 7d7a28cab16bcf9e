namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class FanController
    {
        IAds7FpgaRegIo regIo;

        public FanController(IAds7FpgaRegIo regIo)
        {
            this.regIo = regIo;
        }

        /// <summary>
        /// Turn the heat sink fan on.
        /// </summary>
        public void TurnOn()
        {
            // Read-modify-write keeps the other GCSR2 bits intact; only bit 0 controls the fan.
            int current = regIo.ReadRegister(FPGARegisterMap.GCSR2.Address);
            regIo.WriteRegister(FPGARegisterMap.GCSR2.Address, (byte)(current | 0x01));
        }

        /// <summary>
        /// Turns off the heat sink fan.
        /// </summary>
        public void TurnOff()
        {
            int current = regIo.ReadRegister(FPGARegisterMap.GCSR2.Address);
            regIo.WriteRegister(FPGARegisterMap.GCSR2.Address, (byte)(current & ~0x01));
        }

        /// <summary>
        /// Gets the fan speed.
        /// </summary>
        public uint GetSpeed()
        {
            // Only the low byte of GCSR1 is returned, so the result is always 0 to 255.
            return regIo.ReadRegister(FPGARegisterMap.GCSR1.Address) & 0xFFu;
        }

        /// <summary>
        /// Is the fan in the heat sink turned on?
        /// </summary>
        public bool IsOn { get { return (regIo.ReadRegister(FPGARegisterMap.GCSR2.Address) & 0x01) != 0; } }
    }
}
