using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
  /// <summary>
  /// Form used when DDR3 SDRAM is initialized and calibrated.
  /// </summary>
  public partial class Form_SDRAMdelay : Form
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Form_SDRAMdelay"/> class.
    /// </summary>
    public Form_SDRAMdelay()
    {
      // Shown while the board's DDR3 memory is set up.
      InitializeComponent();
    }
  }
}
