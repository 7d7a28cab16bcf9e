using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.Data.UI.Views
{
    /// <summary>
    /// The table of analysis results, one row for each compared series.
    /// </summary>
    public partial class ComparisonResultsView : UserControl
    {
        public ComparisonResultsView()
        {
            this.InitializeComponent();
        }
    }
}
