/*
 * Holds the analysis view model that a multiplot view belongs to.
 */
namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class MultiplotViewModel : ViewModelBase
    {
        public MultiplotViewModel(AnalysisViewModel parent)
        {
            Parent = parent;
        }

        public AnalysisViewModel Parent { get; private set; }

    }
}
