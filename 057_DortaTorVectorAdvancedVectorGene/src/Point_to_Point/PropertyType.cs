/*
 * Lists the Point_to_Point property kinds; unlike the CIFR and WIFR enums, this one also includes
 * Interpolation.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point
{
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;
    using System.Windows.Forms;

    public enum PropertyType { CenterFrequency, 
                               Interpolation, 
                               PowerLevel }
}
