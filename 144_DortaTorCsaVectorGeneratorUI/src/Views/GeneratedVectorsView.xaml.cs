namespace DortaTor.Csa.VectorGenerator.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// The generated vectors, one <see cref="VectorBlockView"/> each; its DataContext is a
    /// <see cref="ViewModels.GeneratedVectorsViewModel"/>.
    /// </summary>
    public partial class GeneratedVectorsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneratedVectorsView"/> class.
        /// </summary>
        public GeneratedVectorsView()
        {
            this.InitializeComponent();
        }
    }
}
