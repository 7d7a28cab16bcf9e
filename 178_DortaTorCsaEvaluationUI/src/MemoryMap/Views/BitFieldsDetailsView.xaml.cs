/*
 * Code-behind for a Telerik grid of bit fields: on load it sets the page-group and
 * functional-group column visibility from the view model in DataContext, it turns comma-separated
 * cell text into separate filter choices, and it gives each header cell a context menu listing the
 * grid's columns.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Views
{
    public partial class BitFieldsDetailsView
    {
        public BitFieldsDetailsView()
        {
            InitializeComponent();
        }

        public MemoryMapViewModel ViewModel { get; set; }

        private void BitsDataGridLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // If DataContext is not a MemoryMapViewModel, for example null, both columns keep the
            // visibility set in XAML.
            if (DataContext is MemoryMapViewModel viewModel)
            {
                PageGroupColumn.IsVisible = viewModel.HasPageGroup;
                FunctionalGroupColumn.IsVisible = viewModel.AnyBitfieldHasFunctionalGroups;
            }
        }

        private void BitsDataGridDistinctValuesLoading(object sender, GridViewDistinctValuesLoadingEventArgs e)
        {
            // Contains lets picking "B" in the filter match a cell whose text is "A,B".
            e.Column.ColumnFilterDescriptor.DistinctFilter.DistinctValuesComparisonOperator = FilterOperator.Contains;
            // Example: cells "A,B" and "B" give the choices A and B; parts are not trimmed, so "A,
            // B" would give " B".
            var distinctValues = ((RadGridView)sender).GetDistinctValues(e.Column, false).OfType<string>().SelectMany(s => s.Split(',')).Distinct();
            e.ItemsSource = distinctValues;
        }

        private void OnCellLoaded(object sender, CellEventArgs e)
        {
            if (e.Cell is GridViewHeaderCell headerCell)
            {
                var contextMenuStyle = (System.Windows.Style)FindResource("MenuItemStyle");
                var contextMenu = new RadContextMenu
                {
                    ItemContainerStyle = contextMenuStyle
                };
                // Binding the menu to the grid's Columns collection keeps its items in step with
                // columns added or removed later.
                var bind = new System.Windows.Data.Binding {Path = new System.Windows.PropertyPath("Columns"), Source = BitsDataGrid};
                contextMenu.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, bind);
                RadContextMenu.SetContextMenu(headerCell, contextMenu);
            }
        }
    }
}
