using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the controller restore dialog shown when a session opens and some of its subsystems
    /// have no controller attached: one row a subsystem, refreshed while controllers come and go.
    /// </summary>
    public class ControllerRestoreViewModel : ViewModelBase
    {
        public ControllerRestoreViewModel(IEnumerable<ControllerRestoreGridItem> gridItems, ControllerRestoreFacilitator facilitator)
        {
            Facilitator = facilitator;
            ControllerRestoreGridItems = new ObservableCollection<ControllerRestoreGridItem>(gridItems);
        }

        public ControllerRestoreFacilitator Facilitator { get; }

        public ObservableCollection<ControllerRestoreGridItem> ControllerRestoreGridItems { get; }

        /// <summary>
        /// Replaces the rows by the ones built for the controllers attached now.
        /// </summary>
        public void UpdateGridItems(IEnumerable<ControllerRestoreGridItem> gridItems)
        {
            var items = gridItems.ToList();
            ControllerRestoreGridItems.Clear();
            items.ForEach(ControllerRestoreGridItems.Add);
        }
    }
}
