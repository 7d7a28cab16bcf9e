/*
 * Code-behind for a Telerik grid view of a table block. It validates edited cells against a
 * column's min/max bounds and forwards the add, remove, import and export button clicks to
 * commands on the TableBlock found in the grid's DataContext. Buttons point at their RadGridView
 * through Tag, and a handler silently does nothing when the Tag or the DataContext has another
 * type. Changes to rows or cells are followed by a ToCsv snapshot of the grid passed to
 * UpdateGridViewCommand, so the block receives the grid's present content as CSV text.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Evaluation.UI.Device.Extensions;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Cells;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    /// <summary>
    /// Interaction logic for UnboundTableBlockView.xaml
    /// </summary>
    public partial class UnboundTableBlockView
    {
        public UnboundTableBlockView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cells whose column is not a BindableMaxMinColumn are never marked invalid here.
        /// </summary>
        private void DataGridCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            if (e.Cell.Column is BindableMaxMinColumn column)
            {
                try
                {
                    // A value within bounds returns without touching e.IsValid; if the check
                    // throws a FormatException, the catch below reports it as an invalid value.
                    if (column.IsValueWithinMaxMin(e.NewValue))
                    {
                        return;
                    }

                    e.IsValid = false;
                    // For a column with MinValue 1 and MaxValue 10 the user sees "The entered
                    // value must be between 1 and 10!".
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
                    // The row is added first, so the ToCsv call below serialises the grid
                    // including that row.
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
            // The button's DataContext is the row it sits in; if that is not a TableBlockRow, null
            // is handed to RemoveRowCommand.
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
                // Export only reads the grid, so it triggers no UpdateGridViewCommand.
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
                // This CSV is taken before ImportTableDataCommand executes and is then passed
                // unchanged to UpdateGridViewCommand.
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
            // This handler is attached to the grid, so the sender is the grid itself; after every
            // finished cell edit the full grid is sent again as CSV.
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
