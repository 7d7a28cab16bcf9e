/*
 * Handles a table block's grid: it checks edited cells against range validators, turns the visible
 * table into CSV text for the view model's export and import commands, and adjusts columns once
 * data loads. The grid's DataContext must be a TableBlockV3, and the casts throw otherwise.
 * Validation finds a column's validator by matching the column header against a device parameter
 * name, then parses the new cell value into the validator's numeric type.
 */
using DortaTor.Csa.Evaluation.UI.Device.Models;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    /// <summary>
    /// Interaction logic for TableBlockV3View.xaml
    /// </summary>
    public partial class TableBlockV3View
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableBlockV3View"/> class.
        /// </summary>
        public TableBlockV3View()
        {
            InitializeComponent();
        }

        private void DataGridCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            var validationMessage = string.Empty;
            var columnHeader = e.Cell.Column.Header.ToString();
            // Only a Range validator is checked, so a column with no matching parameter or with
            // another validator type accepts any value.
            if ((e.Cell.Column.Parent as RadGridView)?.DataContext is TableBlockV3 viewModel
                && viewModel.PropertyManager?.AvailableDeviceParameters.Where(p => StringExtensions.EqualsOrdinal(p.Value.Name, columnHeader, true))
                    .Select(lookup => lookup.Value).FirstOrDefault() is { Validator: var columnValidator }
                && columnValidator.Type == ValidatorType.Range
                && ValidateCellData(columnValidator, e.NewValue, out validationMessage) is not true)
            {
                e.IsValid = false;
                e.ErrorMessage = validationMessage;
            }
        }

        private void ExportTableDataButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button)?.Tag is RadGridView dataGrid)
            {
                // Export and import both pass the current grid contents to the command as CSV,
                // while CanExecute is called with null rather than with the CSV string.
                GetTableDataAsCsv(dataGrid, out var csvDataString, out var viewModel);

                if (viewModel?.ExportTableDataCommand.CanExecute(null) is true)
                {
                    viewModel.ExportTableDataCommand.Execute(csvDataString);
                }
            }
        }

        private void ImportTableDataButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button)?.Tag is RadGridView dataGrid)
            {
                GetTableDataAsCsv(dataGrid, out var csvDataString, out var viewModel);
                
                if (viewModel?.ImportTableDataCommand.CanExecute(null) is true)
                {
                    viewModel.ImportTableDataCommand.Execute(csvDataString);
                }
            }
        }

        /// <summary>
        /// When row numbers are shown, column 0 is taken to be the row-number column, so it must
        /// stay first for the CSV to leave the row numbers out.
        /// </summary>
        private void GetTableDataAsCsv(RadGridView dataGrid, out string csvDataString, out TableBlockV2 viewModel)
        {
            viewModel = (TableBlockV3)dataGrid.DataContext;

            if (viewModel.HideRowNumbers is false)
            {
                //Hide the row count column before converting table into CSV
                //Unhide the row count column immediately after converting.
                dataGrid.Columns[0].IsVisible = false;
                csvDataString = dataGrid.ToCsv();
                dataGrid.Columns[0].IsVisible = true;
            }
            else
            {
                csvDataString = dataGrid.ToCsv();
            }
        }

        private object GetPropertyValue(Type type, string propertyName, object parameter)
        {
            return type.GetProperties().FirstOrDefault(p => p.Name == propertyName)?.GetValue(parameter, null);
        }

        /// <summary>
        /// Valid and message are shared by all the typed blocks below, so if more than one reported
        /// an error, the last one's message would win. A value that fails to parse leaves the
        /// number at 0 and is validated as 0; for example, the text abc against an int range of 1
        /// to 10 fails as 0.
        /// </summary>
        private bool ValidateCellData(IValidator rangeValidator, object cellValue, out string errorMessage)
        {
            var valid = true;
            var message = string.Empty;
            rangeValidator.RunIfType<RangeValidator<int>>((validator) =>
            {
                int.TryParse(cellValue.ToString(), out int data);
                var validationResult = validator.Validate(data);
                GetValidationResult(ref valid, ref message, validationResult);
            });
            rangeValidator.RunIfType<RangeValidator<decimal>>((validator) =>
                 {
                     decimal.TryParse(cellValue.ToString(), out decimal data);
                     var validationResult = validator.Validate(data);
                     GetValidationResult(ref valid, ref message, validationResult);
                 });
            rangeValidator.RunIfType<RangeValidator<double>>((validator) =>
            {
                double.TryParse(cellValue.ToString(), out double data);
                var validationResult = validator.Validate(data);
                GetValidationResult(ref valid, ref message, validationResult);
            });

            rangeValidator.RunIfType<RangeValidator<byte>>((validator) =>
            {
                byte.TryParse(cellValue.ToString(), out byte data);
                var validationResult = validator.Validate(data);
                GetValidationResult(ref valid, ref message, validationResult);
            });
            errorMessage = message;
            return valid;
        }

        private void GetValidationResult(ref bool isValidValue, ref string message, ValidationResult result)
        {
            // A passing result never resets an earlier failure, so one error keeps the cell
            // invalid.
            if (result.IsError is true)
            {
                isValidValue = false;
                message = result.Message;
            }
        }

        private void TableBlockGridDataLoaded(object sender, EventArgs e)
        {
            // The count includes the delete column itself, so columnCount - 1 is the last
            // position.
            var columnCount = tableBlockGrid.Columns.Count;
            if (deleteColumn != null)
            {
                // The delete column is moved to the last display index; for example, with 5
                // columns it goes to index 4, and it is left alone when it is already there.
                deleteColumn.DisplayIndex = deleteColumn.DisplayIndex.Equals(columnCount-1)
                    ? deleteColumn.DisplayIndex
                    : columnCount - 1; //Position Delete Row Column as last column
            }
            MakeColumnsReadonly(sender);
        }

        private void MakeColumnsReadonly(object sender)
        {
            (sender as RadGridView)?.RunIfType<RadGridView>((dataGrid) =>
            {
                var viewModel = (TableBlockV3)dataGrid.DataContext;
                // Columns are only ever set read-only here, so an editable table keeps each
                // column's own setting rather than being forced writable.
                if (viewModel.IsReadonlyTable is true)
                {
                    foreach (var column in dataGrid.Columns)
                    {
                        column.IsReadOnly = viewModel.IsReadonlyTable;
                    }
                }
            });
        }
    }
}
