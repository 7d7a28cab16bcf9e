/*
 * Subclasses the Windows Forms ToolTip without adding state or behavior, so instances act as plain
 * tooltips.
 */
using System.Windows.Forms;

namespace DortaTor.Vector.Generator.Tones
{
    class balloonPopup : ToolTip
    {
        public balloonPopup()
        {
        }
    }
}
