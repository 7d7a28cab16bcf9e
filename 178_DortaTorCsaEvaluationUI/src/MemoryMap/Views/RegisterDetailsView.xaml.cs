/*
 * Code-behind for a register grid that keeps the binary data column from shrinking, applies
 * per-column visibility preferences from the MemoryMapViewModel found in DataContext, and adjusts
 * Telerik grid behavior for filtering, header menus and editing. Preferences are applied on Loaded
 * and again on every LayoutUpdated pass, but only while the view model's UserPreferencesUpdated
 * flag is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Views
{
    /// <summary>
    /// Interaction logic for RegisterDetailsView.xaml
    /// </summary>
    public partial class RegisterDetailsView
    {
        private readonly GridLength starHeight = new GridLength(1, GridUnitType.Star);
        private readonly GridLength autoHeight = new GridLength(1, GridUnitType.Auto);

        public RegisterDetailsView()
        {
            InitializeComponent();
            // LayoutUpdated fires after each layout pass, so this is also how later preference
            // changes reach the columns.
            this.LayoutUpdated += CheckMinWidth;
        }

        public MemoryMapViewModel ViewModel { get; set; }

        private void BinaryDataEditOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var ctrl = sender as BinaryDataEdit;
            if (ctrl != null)
            {
                // The editor sits inside a grid cell; making that cell current lets BeginEdit
                // target it.
                var cell = UtilityExtensions.ParentOfType<GridViewCellBase>(ctrl);
                if (cell != null)
                {
                    MainDataGrid.CurrentCellInfo = new GridViewCellInfo(cell, cell.Column);
                    MainDataGrid.BeginEdit();
                }
            }
        }

        private void CheckMinWidth(object sender, EventArgs e)
        {
            // MinWidth only grows, to the widest width seen, so the binary column never narrows
            // back after showing wider data.
            if (BinaryDataColumn.ActualWidth > BinaryDataColumn.MinWidth)
            {
                BinaryDataColumn.MinWidth = BinaryDataColumn.ActualWidth;
            }

            SetColumnVisibility();
        }

        private void MainDataGridLoaded(object sender, RoutedEventArgs e)
        {
            SetColumnVisibility();
        }

        private void BitsDataGridDistinctValuesLoading(object sender, GridViewDistinctValuesLoadingEventArgs e)
        {
            e.Column.ColumnFilterDescriptor.DistinctFilter.DistinctValuesComparisonOperator = Telerik.Windows.Data.FilterOperator.Contains;
            // Cells hold comma-separated lists, so each is split into single values: cells "A,B"
            // and "B,C" give filter entries A, B, C. Contains then matches a cell that lists the
            // chosen value among others; non-string values are dropped.
            var list = ((RadGridView)sender).GetDistinctValues(e.Column, false).OfType<string>().SelectMany(s => s.Split(','))
                .Distinct();
            e.ItemsSource = list;
        }

        private void OnCellLoaded(object sender, CellEventArgs e)
        {
            if (e.Cell is GridViewHeaderCell headerCell)
            {
                var style = (Style)FindResource("MenuItemStyle");
                var menu = new RadContextMenu();

                // Binding to the grid's Columns lets the header menu list every column and follow
                // changes to that collection.
                var sourceBinding = new Binding("Columns")
                {
                    Source = MainDataGrid
                };

                menu.ItemContainerStyle = style;
                menu.SetBinding(ItemsControl.ItemsSourceProperty, sourceBinding);
                RadContextMenu.SetContextMenu(headerCell, menu);
            }
        }

        private void OnGridSplitterVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The rows are reset the same way whatever the new visibility: the register grid takes
            // the remaining space and the splitter and details rows size to their content.
            RegisterRow.Height = starHeight;
            SplitterRow.Height = autoHeight;
            DetailsRow.Height = autoHeight;
        }

        private void MainDataGridBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            // Don't let the main grid go into edit mode - common for all columns
            e.Cancel = true;
        }

        private void SetColumnVisibility()
        {
            if (DataContext is MemoryMapViewModel vm)
            {
                if (vm.UserPreferencesUpdated)
                {
                    var visibility = vm.ColumnVisibility;
                    foreach (var c in MainDataGrid.Columns)
                    {
                        // Columns without a header or without a saved entry keep their current
                        // visibility.
                        if (c.Header != null && visibility.TryGetValue(c.Header.ToString(), out var columnVisibility))
                        {
                            c.IsVisible = columnVisibility;
                        }
                    }

                    // Clear the flag since we have now applied the user preferences
                    vm.UserPreferencesUpdated = false;
                }

                // The Page & Functional Group columns use their own flags, that are independent of the column visibility settings
                PageGroupColumn.IsVisible = PageGroupColumn.IsVisible && vm.HasPageGroup;
                // Like the page group column above, this can only keep or hide the column; showing
                // it again relies on the preference loop above.
                FunctionalGroupColumn.IsVisible = FunctionalGroupColumn.IsVisible && vm.AnyRegisterHasFunctionalGroups;
            }
        }
    }
}
