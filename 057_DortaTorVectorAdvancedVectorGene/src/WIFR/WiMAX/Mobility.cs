/*
 * Declares the WiMAX mobility setting as a public two-value enumeration that distinguishes fixed
 * from mobile operation.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX
{
    using System.Windows.Forms;
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;

    public enum Mobility
    {
        /// <summary>
        /// Fixed.
        /// </summary>
        Fixed,

        /// <summary>
        /// Mobile.
        /// </summary>
        Mobile
    }
}
