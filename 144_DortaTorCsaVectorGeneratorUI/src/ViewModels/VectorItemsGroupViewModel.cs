/*
 * Turns one group of component infos, keyed by group name, into an expandable group of vector
 * entries. The constructor creates one entry per info, each sharing this group's mediator, and
 * uses the group key as the display name. Expansion and visibility are change-notifying flags, and
 * the group starts collapsed. Dispose disposes every entry before emptying the list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    public class VectorItemsGroupViewModel : ViewModelBase, IEventMediatorProvider
    {
        private IGrouping<string, IComponentInfo> vectorItemsInfo;

        private bool isVectorGroupExpanded = false;
        private ObservableCollection<VectorItemViewModel> vectorItems = new ObservableCollection<VectorItemViewModel>();
        private bool isVisible = true;

        public VectorItemsGroupViewModel(IGrouping<string, IComponentInfo> vectorItemsInfo, EventMediator mediator)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorItemsInfo, "vectorItemsInfo");
            ExceptionHelpers.AssertParameterNotNull(mediator, "mediator");

            this.vectorItemsInfo = vectorItemsInfo;
            this.Mediator = mediator;

            this.VectorGroupName = this.vectorItemsInfo.Key;

            // The list is filled only here, so it reflects the grouping's contents at construction
            // time.
            this.vectorItemsInfo.ForEach(info => vectorItems.Add(new VectorItemViewModel(info, this.Mediator)));
        }

        public EventMediator Mediator { get; private set; }

        public string VectorGroupName { get; private set; }

        public bool IsVectorGroupExpanded
        {
            get
            {
                return this.isVectorGroupExpanded;
            }
            set
            {
                if (this.isVectorGroupExpanded != value)
                {
                    this.isVectorGroupExpanded = value;
                    this.OnPropertyChanged(nameof(this.IsVectorGroupExpanded));
                }
            }
        }

        public ReadOnlyObservableCollection<VectorItemViewModel> VectorItems
        {
            // Each read wraps the same inner collection in a new read-only view, so callers see
            // later changes but cannot add or remove entries, and two reads return different
            // wrapper objects.
            get => new ReadOnlyObservableCollection<VectorItemViewModel>(this.vectorItems);
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.OnPropertyChanged(nameof(this.IsVisible));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Mediator = null;

                // Children are disposed before the clear, because once the list is cleared this
                // group holds no reference to them.
                this.vectorItems.ForEach(i => i.Dispose());
                this.vectorItems.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
