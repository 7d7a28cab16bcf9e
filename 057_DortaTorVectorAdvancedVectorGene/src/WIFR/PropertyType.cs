/*
 * Lists the WIFR property kinds, center frequency and power level; these are the same two values
 * as the CIFR enum.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    using System.Windows.Forms;
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;

    public enum PropertyType { CenterFrequency, 
                               PowerLevel }
}
