namespace DortaTor.Csa.Evaluation.UI.Device.Editors
{
    /// <summary>
    /// Interaction logic for OutputBufferPropertiesEditor.xaml
    /// </summary>
    public partial class OutputBufferPropertiesEditor
    {
        public OutputBufferPropertiesEditor()
        {
            // InitializeComponent loads the markup and must run before any named element in it is
            // used.
            this.InitializeComponent();
        }
    }
}
