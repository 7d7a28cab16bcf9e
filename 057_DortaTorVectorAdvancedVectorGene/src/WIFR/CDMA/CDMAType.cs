/*
 * Selects between the two CDMA variants, WCDMA and CDMA2k.
 */
using NationalInstruments.UI;
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA
{
    public enum CDMAType
    {
        WCDMA,
        CDMA2k
    }
}
