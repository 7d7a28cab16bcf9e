namespace DortaTor.Csa.VectorGenerator.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// The vector types that can be added, grouped and searchable; its DataContext is an
    /// <see cref="ViewModels.AvailableVectorsViewModel"/>.
    /// </summary>
    public partial class AvailableVectorsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableVectorsView"/> class.
        /// </summary>
        public AvailableVectorsView()
        {
            this.InitializeComponent();
        }
    }
}
