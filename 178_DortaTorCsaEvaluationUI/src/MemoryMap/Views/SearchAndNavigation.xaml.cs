using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Views
{
    /// <summary>
    /// Control that handles visual representation of search, filtering, and exploring regions of register map.
    /// </summary>
    public partial class SearchAndNavigation : UserControl
    {
        /// <summary>
        /// Gets or sets operations associated with Memory map view model.
        /// </summary>
        public MemoryMapViewModel ViewModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAndNavigation"/> class.
        /// </summary>
        public SearchAndNavigation()
        {
            InitializeComponent();
        }
        #region Binding casting fixes

        /// <summary>
        /// Exposes selection information to the view model, so that changes can occur.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void ExplorerTreeOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                // A selection that is not a functional group, including none, sets the selected
                // group to null.
                ViewModel.SelectedFunctionalGroup = this.ExplorerTree.SelectedItem as FunctionalGroupViewModel;
            }
        }

        /// <summary>
        /// Whenever the text changes, update the matches in the view model
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void SearchForTextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The search box text equal to this string is taken as the placeholder and is not sent
            // on as a search.
            if (ViewModel != null && this.SearchForTextBox.Text != "Search Bit Fields")
            {
                ViewModel.SearchText = this.SearchForTextBox.Text;
            }
        }

        /// <summary>
        /// Clears the search box using a method within the control
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void ClearSearchButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The control is cleared first, and then the view model is set to empty explicitly,
            // because that value does not pass through the placeholder check in the text-changed
            // handler.
            this.SearchForTextBox.SeachBoxCleared();
            ViewModel.SearchText = string.Empty;
        }

        /// <summary>
        /// Handles selection change events for paging selection.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void SelectedPagingChanged(object sender, RoutedEventArgs e)
        {
            // The click fires before the IsChecked binding has written back to the view model, so
            // the refresh and the select-all recount are queued at Background priority to run
            // after the new selection is stored.
            Action action = delegate
                    {
                        ViewModel.RefreshVisibleRegisters();
                        this.CheckIfAllPageGroupsSelected();
                    };
            Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Handles selection change events for register map selection.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void SelectedRegisterMapChanged(object sender, RoutedEventArgs e)
        {
            // Deferred for the same reason as paging: the view model's selection must reflect this
            // click before the visible registers are rebuilt and the select-all state is
            // recounted.
            Action action = delegate
                    {
                        ViewModel.RefreshVisibleRegisters();
                        this.CheckIfAllMapsSelected();
                    };
            Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Event that is invoked when 'Select All' as regards register maps.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void AllRegistersViewSelected(object sender, RoutedEventArgs e)
        {
            var box = sender as CheckBox;
            if (box != null)
            {
                // A three-state box clicked from checked moves to the indeterminate state. That
                // state is turned into unchecked so that a user click only ever selects all or
                // clears all; the indeterminate state is only set from code, by the recount.
                if (box.IsChecked == null)
                {
                    box.IsChecked = false;
                }

                if (box.IsChecked == true)
                {
                    foreach (RegisterMapViewModel viewModel in this.ViewModel.RegisterMaps)
                    {
                        viewModel.IsSelected = true;
                    }
                }

                if (box.IsChecked == false)
                {
                    foreach (RegisterMapViewModel viewModel in this.ViewModel.RegisterMaps)
                    {
                        viewModel.IsSelected = false;
                    }
                }

                this.ViewModel.RefreshVisibleRegisters();
            }
        }

        /// <summary>
        /// Event that is invoked when 'Select All' as regards paged registers.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void AllPagedRegistersViewSelected(object sender, RoutedEventArgs e)
        {
            var box = sender as CheckBox;
            // Only the named select-all box is handled; a null or other sender does nothing.
            if (Equals(box, this.SelectAllPagingCheckbox))
            {
                // The indeterminate state from a click is folded into unchecked, as for the
                // register map box, so the user toggles only between all and none.
                if (box.IsChecked == null)
                {
                    box.IsChecked = false;
                }

                if (box.IsChecked == true)
                {
                    foreach (PageGroupViewModel model in this.ViewModel.PageGroups)
                    {
                        model.IsSelected = true;
                    }

                    // The non-paged option is outside PageGroups, so it is set separately to keep
                    // it in step with the select-all box.
                    this.ViewModel.NonPagedSelected = true;
                }

                if (box.IsChecked == false)
                {
                    foreach (PageGroupViewModel model in this.ViewModel.PageGroups)
                    {
                        model.IsSelected = false;
                    }

                    this.ViewModel.NonPagedSelected = false;
                }

                this.ViewModel.RefreshVisibleRegisters();
            }
        }

        /// <summary>
        /// Expands the selected register when a search result is selected while registers are displayed.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void SearchSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.SearchResultList.SelectedItem != null)
            {
                // The selected register is only expanded while registers are displayed.
                if (this.ViewModel.RegistersDisplayed == true)
                {
                    this.ViewModel.SelectedRegister.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Checks to see if all register maps are selected
        /// </summary>
        private void CheckIfAllMapsSelected()
        {
            if (this.ViewModel != null)
            {
                if (this.ViewModel.RegisterMaps != null)
                {
                    if (this.ViewModel.SelectedRegisterMaps != null)
                    {
                        var mapCount = this.ViewModel.RegisterMaps.Count();
                        var selectedMapCount = this.ViewModel.SelectedRegisterMaps.Count();

                        // Checked when every map is selected, unchecked when none is and
                        // indeterminate otherwise. With zero maps the first branch matches, so the
                        // box shows checked.
                        if (mapCount == selectedMapCount)
                        {
                            this.SelectAllRegisterMapsCheckbox.IsChecked = true;
                        }
                        else if (selectedMapCount == 0)
                        {
                            this.SelectAllRegisterMapsCheckbox.IsChecked = false;
                        }
                        else
                        {
                            this.SelectAllRegisterMapsCheckbox.IsChecked = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if all the page groups have been selected
        /// </summary>
        private void CheckIfAllPageGroupsSelected()
        {
            if (this.ViewModel != null)
            {
                // With no page groups the select-all box is left as it is, even if the non-paged
                // option changes.
                if (this.ViewModel.PageGroups.Any())
                {
                    if (this.ViewModel.SelectedPageGroups != null)
                    {
                        // One is added for the non-paged option, which is not in PageGroups but
                        // counts as a group here. For example, 3 page groups give a total of 4,
                        // and selecting all three plus non-paged reaches 4, so the box shows
                        // checked.
                        var pageGroupCount = this.ViewModel.PageGroups.Count() + 1;
                        var selectedPageGroupCount = this.ViewModel.SelectedPageGroups.Count();

                        if (this.ViewModel.NonPagedSelected)
                        {
                            selectedPageGroupCount++;
                        }

                        if (pageGroupCount == selectedPageGroupCount)
                        {
                            this.SelectAllPagingCheckbox.IsChecked = true;
                        }
                        else if (selectedPageGroupCount == 0)
                        {
                            this.SelectAllPagingCheckbox.IsChecked = false;
                        }
                        else
                        {
                            this.SelectAllPagingCheckbox.IsChecked = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the 'Select All' checkbox for page groups
        /// once the available page groups are loaded.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void AvailablePaging_Loaded(object sender, RoutedEventArgs e)
        {
            // The select-all boxes are not bound, so their initial state is computed once the item
            // lists have loaded.
            this.CheckIfAllPageGroupsSelected();
        }

        /// <summary>
        /// Updates the 'Select All' checkbox for register maps
        /// once the available register maps are loaded.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void AvailableRegisterMaps_Loaded(object sender, RoutedEventArgs e)
        {
            CheckIfAllMapsSelected();
        }
        #region Search Result Navigation Mouse Down Hack
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private BitSliceItem lastSelected;

        /// <summary>
        /// Sets the selected search result in the viewmodel to the item selected in the list
        /// and remembers it as the last selected
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void SearchResultClicked(object sender, MouseButtonEventArgs e)
        {
           // This runs on mouse up, after the ListBox has updated SelectedItem from the click. A
           // non-BitSliceItem selection becomes null.
           this.ViewModel.SelectedSearchResult = this.SearchResultList.SelectedItem as BitSliceItem;
           this.lastSelected = this.ViewModel.SelectedSearchResult;
        }

        /// <summary>
        /// Handles case where a value that was selected was reselected.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void SearchResultList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The selection is cleared before the list changes it, so on mouse up the same result
            // is assigned again as a change from null and takes effect even when the user clicks
            // the item that was already selected.
            this.lastSelected = this.ViewModel.SelectedSearchResult;
            this.ViewModel.SelectedSearchResult = null;
        }
        #endregion

        /// <summary>
        /// Refreshes the visible registers when the refresh button is clicked.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        private void RefreshVisibleRegisterBtnClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.RefreshVisibleRegisters();
        }
        #endregion //binding fixes
    }
}
