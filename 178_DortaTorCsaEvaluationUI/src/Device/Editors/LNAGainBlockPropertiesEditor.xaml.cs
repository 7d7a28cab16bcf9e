namespace DortaTor.Csa.Evaluation.UI.Device.Editors
{
    /// <summary>
    /// Interaction logic for LNAGainBlockPropertiesEditor.xaml
    /// </summary>
    public partial class LNAGainBlockPropertiesEditor
    {
        /// <summary>
        /// InitializeComponent loads the markup and must run before any named element in it is
        /// used.
        /// </summary>
        public LNAGainBlockPropertiesEditor()
        {
            this.InitializeComponent();
        }
    }
}
