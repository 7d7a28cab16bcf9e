// Written for this build: the dialog that the panel's filter-tool button opens (no part held it). It holds
// the AD9122 filter tool (108's FilterTool) for the I and Q vectors chosen in the panel.
using System.Windows.Forms;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9122
{
    public class Form_filtertoolcontrol : Form
    {
        public Form_filtertoolcontrol(IDataVector vectorI, IDataVector vectorQ)
        {
            var tool = new DortaTor.IXNEBEX.FilterTool.FilterTool(vectorI, vectorQ) { Dock = DockStyle.Fill };
            this.ClientSize = tool.Size;
            this.Controls.Add(tool);
            this.Text = "AD9122 Filter Tool";
            this.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
