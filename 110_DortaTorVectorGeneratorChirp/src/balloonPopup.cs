/*
 * Declares a ToolTip subclass that adds nothing beyond an empty parameterless constructor.
 */
using System.Windows.Forms;

//balloonPopup

namespace DortaTor.Vector.Generator.Chirp
{
    internal class balloonPopup : ToolTip
    {
        public balloonPopup()
        {
        }

    }
}
