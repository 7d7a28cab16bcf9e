/*
 * Code-behind for the table block grid. It checks edited cells against the range validator of the
 * matching device parameter. It also turns the grid into CSV for the view model's export and
 * import commands, and keeps the delete-row column last. Cell checking finds the parameter by
 * column header through the property manager of the TableBlockV2 data context. The button handlers
 * read the grid from the button's Tag and share one CSV helper, which hides the row-number column
 * during export.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Validation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ValidationResult = DortaTor.Csa.Validation.ValidationResult;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    public partial class TableBlockV2View
    {
        public TableBlockV2View()
        {
            InitializeComponent();
        }

        private void DataGridCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            var errorMessage = string.Empty;
            var columnHeader = e.Cell.Column.Header.ToString();
            // The grid's data context must be a TableBlockV2. The parameter is the first available
            // device parameter whose Name matches the column header, and a null property manager
            // or parameter list gives null.
            var parameter = ((TableBlockV2)(e.Cell.Column.Parent as RadGridView).DataContext).PropertyManager
                                 ?.AvailableDeviceParameters?.Where(p => p.Value.Name.EqualsOrdinal(columnHeader, true))
                                 .Select(lookup => lookup.Value).FirstOrDefault();

            // Columns with no matching parameter, and validators of any type other than Range,
            // leave the cell valid.
            if (parameter is null) return;
            var validator = parameter.Validator;
            if (validator.Type == ValidatorType.Range)
            {
                if (ValidateCellData(validator, e.NewValue, out errorMessage)) return;
                e.IsValid = false;
                e.ErrorMessage = errorMessage;
            }
        }

        private void ExportTableDataButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag must hold the grid; any other Tag makes the click do nothing.
            if ((sender as Button).Tag is RadGridView dataGrid)
            {
                GetTableDataAsCsv(dataGrid, out var tableDataStr, out var viewModel);
                
                if (viewModel.ExportTableDataCommand.CanExecute(null))
                {
                    viewModel.ExportTableDataCommand.Execute(tableDataStr);
                }
            }
        }

        private void ImportTableDataButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Tag is RadGridView dataGrid)
            {
                // Import also receives the current grid contents as CSV, built the same way as for
                // export.
                GetTableDataAsCsv(dataGrid, out var tableDataStr, out var viewModel);

                if (viewModel.ImportTableDataCommand.CanExecute(null))
                {
                    viewModel.ImportTableDataCommand.Execute(tableDataStr);
                }
            }
        }

        private void GetTableDataAsCsv(RadGridView dataGrid, out string csvDataString, out TableBlockV2 viewModel)
        {
            viewModel = (TableBlockV2)dataGrid.DataContext;
            // When row numbers are shown, column 0 is treated as the row-number column. It is
            // hidden only for the CSV call so it is left out, then made visible again.
            if (!viewModel.HideRowNumbers)
            {
                dataGrid.Columns[0].IsVisible = false;
                csvDataString = dataGrid.ToCsv();
                dataGrid.Columns[0].IsVisible = true;
                return;
            }
            csvDataString = dataGrid.ToCsv();
        }

        private object GetPropertyValue(Type type, string propertyName, object parameter)
        {
            return type.GetProperties().FirstOrDefault(p => p.Name == propertyName)?.GetValue(parameter, null);
        }

        private bool ValidateCellData(IValidator rangeValidator, object cellValue, out string errorMessage)
        {
            bool isValidValue = true;
            string message = string.Empty;
            // Each typed branch parses the cell text into its own type; a failed parse leaves the
            // default 0, which is then range-checked. For example, "abc" under an int range of 1
            // to 10 is checked as 0 and rejected.
            rangeValidator.RunIfType<RangeValidator<int>>(validator =>
            {
                int.TryParse(cellValue.ToString(), out int castValue);
                var result = validator.Validate(castValue);
                GetValidationResult(ref isValidValue, ref message, result);
            });
            rangeValidator.RunIfType<RangeValidator<decimal>>(validator =>
            {
                decimal.TryParse(cellValue.ToString(), out decimal castValue);
                var result = validator.Validate(castValue);
                GetValidationResult(ref isValidValue, ref message, result);
            });
            rangeValidator.RunIfType<RangeValidator<double>>(validator =>
            {
                double.TryParse(cellValue.ToString(), out double castValue);
                var result = validator.Validate(castValue);
                GetValidationResult(ref isValidValue, ref message, result);
            });
            rangeValidator.RunIfType<RangeValidator<byte>>(validator =>
            {
                byte.TryParse(cellValue.ToString(), out byte castValue);
                var result = validator.Validate(castValue);
                GetValidationResult(ref isValidValue, ref message, result);
            });

            errorMessage = message;
            return isValidValue;
        }

        /// <summary>
        /// Only ever clears the valid flag, so once an error is recorded it stays; the message is
        /// the last error seen.
        /// </summary>
        private void GetValidationResult(ref bool isValidValue, ref string message, ValidationResult result)
        {
            if (result.IsError)
            {
                isValidValue = false;
                message = result.Message;
            }
        }

        private void TableBlockGridDataLoaded(object sender, EventArgs e)
        {
            int columnCount = tableBlockGrid.Columns.Count;
            DeleteRowColumn deleteColumn = this.tableBlockGrid.Columns.OfType<DeleteRowColumn>()?.FirstOrDefault();

            if (deleteColumn != null)
            {
                // Moves the delete-row column to the last display slot; with 5 columns its
                // DisplayIndex becomes 4.
                deleteColumn.DisplayIndex = (deleteColumn.DisplayIndex.Equals(columnCount - 1)) ? deleteColumn.DisplayIndex : (columnCount - 1);
            }
        }
    }
}
