/*
 * Code-behind for a Telerik grid view of a table block. It rejects cell values outside a column's
 * min/max range and routes the add, remove, import and export button clicks to commands on the
 * grid's TableBlock data context. Each button carries its target RadGridView in Tag, and the
 * handlers reach the TableBlock through that grid's DataContext, doing nothing if either cast
 * fails. After rows or cells change, the grid is serialised with ToCsv and handed to
 * UpdateGridViewCommand, so the block is given the grid's current content as text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.Device.Extensions;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Cells;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    /// <summary>
    /// Interaction logic for TableBlockView.xaml
    /// </summary>
    public partial class TableBlockView
    {
        public TableBlockView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only cells in a BindableMaxMinColumn are checked; values in any other column pass
        /// without validation.
        /// </summary>
        private void DataGridCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            if (e.Cell.Column is BindableMaxMinColumn column)
            {
                try
                {
                    // An in-range value returns and leaves e.IsValid untouched; a FormatException
                    // thrown during the check is reported below as an invalid value instead of
                    // escaping the handler.
                    if (column.IsValueWithinMaxMin(e.NewValue))
                    {
                        return;
                    }

                    e.IsValid = false;
                    // With MinValue 0 and MaxValue 100 the message reads "The entered value must
                    // be between 0 and 100!".
                    e.ErrorMessage = "The entered value must be between " + column.MinValue + " and " + column.MaxValue + "!";
                }
                catch (FormatException fe)
                {
                    e.IsValid = false;
                    e.ErrorMessage = "Invalid value detected. " + fe.Message + ".";
                }
            }
        }

        private void AddRowButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is RadGridView grid)
            {
                if (grid.DataContext is TableBlock tableBlock)
                {
                    // The add command runs before ToCsv, so the CSV snapshot sent afterwards
                    // already contains the new row.
                    if (tableBlock.AddRowCommand.CanExecute(null))
                    {
                        tableBlock.AddRowCommand.Execute(null);
                    }

                    if (tableBlock.UpdateGridViewCommand.CanExecute(null))
                    {
                        var csv = grid.ToCsv();
                        tableBlock.UpdateGridViewCommand.Execute(csv);
                    }
                }
            }
        }

        private void RemoveRowButtonClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The row comes from the clicked button's own DataContext, which is the row the button
            // is drawn in; it is null when that is not a TableBlockRow, and it is passed on as
            // null.
            var row = btn?.DataContext as TableBlockRow;
            if (btn?.Tag is RadGridView grid)
            {
                if (grid.DataContext is TableBlock tableBlock)
                {
                    if (tableBlock.RemoveRowCommand.CanExecute(null))
                    {
                        tableBlock.RemoveRowCommand.Execute(row);
                    }

                    if (tableBlock.UpdateGridViewCommand.CanExecute(null))
                    {
                        var csv = grid.ToCsv();
                        tableBlock.UpdateGridViewCommand.Execute(csv);
                    }
                }
            }
        }

        private void ExportTableDataButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is RadGridView grid)
            {
                // Export only reads the grid, so no UpdateGridViewCommand call follows it.
                var csv = grid.ToCsv();
                if (grid.DataContext is TableBlock tableBlock)
                {
                    if (tableBlock.ExportTableDataCommand.CanExecute(null))
                    {
                        tableBlock.ExportTableDataCommand.Execute(csv);
                    }
                }
            }
        }

        private void ImportTableDataButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is RadGridView grid)
            {
                // The CSV is captured before ImportTableDataCommand runs, and this same string is
                // what UpdateGridViewCommand receives afterwards.
                var csv = grid.ToCsv();
                if (grid.DataContext is TableBlock tableBlock)
                {
                    if (tableBlock.ImportTableDataCommand.CanExecute(null))
                    {
                        tableBlock.ImportTableDataCommand.Execute(csv);
                    }

                    if (tableBlock.UpdateGridViewCommand.CanExecute(null))
                    {
                        tableBlock.UpdateGridViewCommand.Execute(csv);
                    }
                }
            }
        }

        private void DataGridCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            // Here the sender is the grid itself rather than a button, so no Tag lookup is needed;
            // each committed cell edit re-sends the whole grid as CSV.
            if (sender is RadGridView grid)
            {
                var csv = grid.ToCsv();
                if (grid.DataContext is TableBlock tableBlock)
                {
                    if (tableBlock.UpdateGridViewCommand.CanExecute(null))
                    {
                        tableBlock.UpdateGridViewCommand.Execute(csv); 
                    }
                }
            }
        }
    }
}
