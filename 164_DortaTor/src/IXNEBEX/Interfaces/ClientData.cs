/*
 * Holds the result of a client check on a vector: a pass flag, plus the icon key, tooltip icon,
 * title and text used when the check fails.
 */
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Interfaces
{
    public class ClientData
    {
        public bool IsOK { get; set; }
        public ToolTipIcon ToolTipIcon { get; set; }
        public string Level { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
