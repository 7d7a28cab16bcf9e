/*
 * Maps a signal location onto one plain register: setting writes only the low byte of the value,
 * so 0x105 stores 0x05, and getting returns that byte unchanged.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class GeneralSignalMap : ISignalMap
    {
        private IAds7FpgaRegIo regIo;
        private uint register;

        public GeneralSignalMap(IAds7FpgaRegIo regIo, uint register)
        {
            this.regIo = regIo;
            this.register = register;
        }

        public void SetMapLocation(int loc)
        {
            regIo.WriteRegister(register, (byte)loc);
        }

        public int GetMapLocation()
        {
            return regIo.ReadRegister(register);
        }
    }
}
