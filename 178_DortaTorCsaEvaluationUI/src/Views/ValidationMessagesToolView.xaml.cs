/*
 * Shows validation messages in a Telerik grid and keeps the MessageType column filter in step with
 * the view model's ShowErrors, ShowWarnings and ShowInfo flags, in both directions. Flag changes
 * rebuild the column's distinct-value filter, and filter edits made in the grid write the flags
 * back. The constructor builds the filter once. Open subscribes to view model changes and grid
 * additions, and Close removes those subscriptions. While the view is open, new rows are scrolled
 * into view when Autoscroll is set.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Validation;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    using DortaTor.Csa.UI;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Interaction logic for ValidationMessagesToolView.xaml
    /// </summary>
    public sealed partial class ValidationMessagesToolView : UserControl, IToolView
    {
        /// <summary>
        /// Returned unchanged by Header and ViewId.
        /// </summary>
        public const string ViewName = "Events";
        public const string ViewIdentifier = "tool.validation";

        private readonly ValidationMessagesViewModel vm;

        public ValidationMessagesToolView(ValidationMessagesViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));

            this.InitializeComponent();
            this.DataContext = this.vm = viewModel;
            // Applies the starting flags now, because flag changes are only tracked after Open.
            this.RefreshFilters();
        }

        public string Header => ViewName;

        public string ViewId => ViewIdentifier;

        /// <summary>
        /// Pair each call with Close, since every Open adds one more handler to each event.
        /// </summary>
        public void Open()
        {
            this.vm.PropertyChanged += this.ViewModelPropertyChanged;
            this.EventsGridView.Items.CollectionChanged += this.OnItemsCollectionChanged;
        }

        public void Close()
        {
            this.vm.PropertyChanged -= this.ViewModelPropertyChanged;
            this.EventsGridView.Items.CollectionChanged -= this.OnItemsCollectionChanged;
        }

        private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && this.vm.Autoscroll)
            {
                // Scrolls to the last row. For a typical append this is the item just added.
                var index = this.EventsGridView.Items.Count - 1;
                this.EventsGridView.ScrollIntoView(this.EventsGridView.Items[index]);
            }
        }

        private void RefreshFilters()
        {
            // Suspending notifications lets the grid refilter once instead of after each clear and
            // add.
            var columnFilterDescriptor = this.GridViewLevelColumn.ColumnFilterDescriptor;

            ((ISuspendNotifications)columnFilterDescriptor).SuspendNotifications();

            columnFilterDescriptor.DistinctFilter.Clear();

            if (this.vm.ShowErrors)
            {
                columnFilterDescriptor.DistinctFilter.AddDistinctValue(ValidationMessageType.Error);
            }

            if (this.vm.ShowWarnings)
            {
                columnFilterDescriptor.DistinctFilter.AddDistinctValue(ValidationMessageType.Warning);
            }

            if (this.vm.ShowInfo)
            {
                columnFilterDescriptor.DistinctFilter.AddDistinctValue(ValidationMessageType.Informational);
            }

            // With all three flags off, the filter gets None and the value one above Error instead
            // of being left with no values.
            if (!this.vm.ShowInfo && !this.vm.ShowWarnings && !this.vm.ShowErrors)
            {
                columnFilterDescriptor.DistinctFilter.AddDistinctValue(ValidationMessageType.None);
                columnFilterDescriptor.DistinctFilter.AddDistinctValue(ValidationMessageType.Error + 1);
            }

            ((ISuspendNotifications)columnFilterDescriptor).ResumeNotifications();
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the three visibility flags rebuild the filter. Other properties, such as
            // Autoscroll, are ignored here.
            if (e.PropertyName.EqualsOrdinal(nameof(ValidationMessagesViewModel.ShowErrors)) ||
                e.PropertyName.EqualsOrdinal(nameof(ValidationMessagesViewModel.ShowWarnings)) ||
                e.PropertyName.EqualsOrdinal(nameof(ValidationMessagesViewModel.ShowInfo)))
            {
                this.RefreshFilters();
            }
        }

        private void EventsGridViewFiltered(object sender, GridViewFilteredEventArgs e)
        {
            // Clearing every grid filter turns all three flags back on. While the view is open,
            // those changes rebuild the filter to include all three types.
            if (!this.EventsGridView.FilterDescriptors.Any())
            {
                this.vm.ShowErrors = this.vm.ShowInfo = this.vm.ShowWarnings = true;
                return;
            }

            // Items that are not FilterDescriptor become null entries.
            var added = e.Added.Select(item => item as FilterDescriptor).ToList();
            var removed = e.Removed.Select(item => item as FilterDescriptor).ToList();

            if (added.AnyOrDefault(item => item.Member.Equals("MessageType")))
            {
                // Once any added descriptor targets MessageType, every added descriptor is mapped.
                // For example, an added value Warning sets ShowWarnings to true.
                added.ForEach(item => this.UpdateFilterPropertyStatus(item.Value.ToString(), true));
            }

            if (removed.AnyOrDefault(item => item.Member.Equals("MessageType")))
            {
                removed.ForEach(item => this.UpdateFilterPropertyStatus(item.Value.ToString(), false));
            }
        }

        private void UpdateFilterPropertyStatus(string messageType, bool showType)
        {
            // Values other than these three names, such as None, leave every flag unchanged.
            switch (messageType)
            {
                case "Error":
                    this.vm.ShowErrors = showType;
                    break;

                case "Warning":
                    this.vm.ShowWarnings = showType;
                    break;

                case "Informational":
                    this.vm.ShowInfo = showType;
                    break;
            }
        }
    }
}
