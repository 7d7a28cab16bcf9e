/*
 * Code-behind for the editor that OneInOneOutBufferBlock returns as its PropertiesEditorType; it
 * only loads its XAML layout.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.Editors
{
    /// <summary>
    /// Interaction logic for OneInOneOutBufferPropertiesEditor.xaml
    /// </summary>
    public partial class OneInOneOutBufferPropertiesEditor
    {
        public OneInOneOutBufferPropertiesEditor()
        {
            // Must run first in the constructor, or none of the XAML-declared controls exist.
            this.InitializeComponent();
        }
    }
}
