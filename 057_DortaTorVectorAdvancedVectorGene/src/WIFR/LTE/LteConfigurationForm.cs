/*
 * Declares the LTE choices for link direction and cyclic prefix.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    using System.Windows.Forms;
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;

    public enum Direction
    {
        /// <summary>
        /// Uplink
        /// </summary>
        Uplink,

        /// <summary>
        /// Downlink
        /// </summary>
        Downlink
    }

    /// <summary>
    /// Has no access modifier, so it is internal and, unlike Direction, cannot appear in public
    /// signatures.
    /// </summary>
    enum CyclicalPrefix
    {
        Normal,
        Extended
    }
}
