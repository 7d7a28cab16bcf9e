namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// The chart of one analysis of a data set; custom annotations name it as their parent.
    /// </summary>
    public abstract class DataSetViewModelBase : XyZoomableGraphViewModel
    {
    }
}
