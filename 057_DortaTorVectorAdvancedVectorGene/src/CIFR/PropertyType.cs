/*
 * Defines the CIFR property kinds as a two-value enumeration: center frequency and power level.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
    using System.Windows.Forms;
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;

    public enum PropertyType { CenterFrequency, 
                               PowerLevel }
}
