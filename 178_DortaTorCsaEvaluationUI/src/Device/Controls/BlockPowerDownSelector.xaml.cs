namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for BlockPowerDownSelector.xaml
    /// </summary>
    public partial class BlockPowerDownSelector
    {
        public BlockPowerDownSelector()
        {
            // InitializeComponent loads the markup and must run before any named element in it is
            // used.
            this.InitializeComponent();
        }
    }
}
