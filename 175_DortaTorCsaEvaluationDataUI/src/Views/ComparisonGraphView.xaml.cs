using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.Data.UI.Views
{
    /// <summary>
    /// The chart of one comparison graph (waveform or FFT) and its series names.
    /// </summary>
    public partial class ComparisonGraphView : UserControl
    {
        public ComparisonGraphView()
        {
            this.InitializeComponent();
        }
    }
}
