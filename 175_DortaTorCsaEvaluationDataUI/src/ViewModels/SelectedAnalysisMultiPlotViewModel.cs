/*
 * Holds a parent data set and a bindable list of analysis items for a multi-plot graph, emptying
 * that list on disposal.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class SelectedAnalysisMultiPlotViewModel : ViewModelBase
    {
        public DataSetViewModelBase Parent { get; private set; }

        /// <summary>
        /// These items hold the data for the graph to be bound to.
        /// </summary>
        private List<AnalysisItemViewModel> graphContent;
        public List<AnalysisItemViewModel> GraphContent
        {
            get { return graphContent; }
            // Raises a change notification on every assignment, but adding items to the list
            // raises none.
            set
            {
                graphContent = value;
                OnPropertyChanged("GraphContent");
            }
        }

        public SelectedAnalysisMultiPlotViewModel(DataSetViewModelBase parent)
        {
            Parent = parent;
            // Starts empty, so bindings see no null before content arrives.
            GraphContent = new List<AnalysisItemViewModel>();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Empties the list object itself, so other holders of it see it empty; GraphContent
            // then returns null.
            graphContent.Clear();
            graphContent = null;            
        }
    }
}
