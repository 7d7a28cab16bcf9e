/*
 * An empty form whose constructor only builds its designer layout.
 */
using System.Windows.Forms;
using System.IO.Ports;

namespace EvalDAC.Blocks
{
  public partial class frmADCCapture : Form
  {


    public frmADCCapture()
    {
      InitializeComponent();
    }
  }
}
