/*
 * Reads and writes a signal map location in one link's paged register, selecting that link's page
 * first and putting the previous page selection back afterwards.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class PagedSignalMap : ISignalMap
    {
        private IAds7FpgaRegIo regIo;
        private Ads7FpgaPagedRegIo pagedRegIo;
        private int linkNum;
        private uint register;

        public PagedSignalMap(IAds7FpgaRegIo regIo, Ads7FpgaPagedRegIo pagedRegIo, int linkNum, uint register)
        {
            this.regIo = regIo;
            this.pagedRegIo = pagedRegIo;
            this.linkNum = linkNum;
            this.register = register;
        }

        public void SetMapLocation(int loc)
        {
            byte currentPage = regIo.ReadRegister(pagedRegIo.PageSelectReg);
            // Upper nibble holds linkNum + 1 and the lower nibble the link's bit, e.g. 0x11 for
            // link 0 and 0x22 for link 1; the paged call keeps this upper nibble.
            regIo.WriteRegister(pagedRegIo.PageSelectReg, (byte)(((linkNum + 1) << 4) | (1 << linkNum)));
            pagedRegIo.WriteRegister(linkNum, register, (byte)loc);
            // The paged call leaves only the upper nibble set, so the full original byte is
            // written back.
            regIo.WriteRegister(pagedRegIo.PageSelectReg, currentPage);
        }

        public int GetMapLocation()
        {
            byte currentPage = regIo.ReadRegister(pagedRegIo.PageSelectReg);
            regIo.WriteRegister(pagedRegIo.PageSelectReg, (byte)(((linkNum + 1) << 4) | (1 << linkNum)));
            byte val = pagedRegIo.ReadRegister(linkNum, register);
            regIo.WriteRegister(pagedRegIo.PageSelectReg, currentPage);

            return val;
        }
    }
}
