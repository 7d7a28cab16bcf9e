namespace DortaTor.Csa.VectorGenerator.UI.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for VectorItemView.xaml
    /// </summary>
    public partial class VectorItemView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VectorItemView"/> class.
        /// </summary>
        public VectorItemView()
        {
            // InitializeComponent loads VectorItemView.xaml: one button that adds a vector of this type.
            this.InitializeComponent();
        }
    }
}
