/*
 * Hosts an editable grid in a diagram block. Each column is tied to a decimal block property that
 * can be bound to a device parameter, and the rows are kept as CSV text in a string property.
 * Adding, removing or rebinding a column rebuilds the grid columns in RefreshTable, which picks a
 * column kind from the parameter's type and validator. Incoming CSV, from a file or from the bound
 * string property, is checked against the column headers and converted row by row in
 * CreateTableRows on the UI thread. CSV text handed to UpdateGridViewCommand is written back
 * through UpdateCsvString, and two flags stop that write-back and the reimport from triggering
 * each other. The column layout is saved to and restored from XML.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.UI.Controls;
    using Dialogs;
    using Evaluation.Devices;
    using Evaluation.Devices.Parameters;
    using Evaluation.Serialization;
    using Microsoft.VisualBasic.FileIO;
    using Models;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;
    using Telerik.Windows.Controls;
    using MessageBoxButton = DortaTor.Csa.Dialogs.MessageBoxButton;
    using MessageBoxImage = DortaTor.Csa.Dialogs.MessageBoxImage;
    using MessageBoxResult = DortaTor.Csa.Dialogs.MessageBoxResult;

    public class TableBlock : Block
    {
        #region Data Members

        private readonly ICommand addRowCommand;
        private readonly ICommand updateGridViewCommand;
        private readonly ICommand removeRowCommand;
        private readonly ICommand addColumnCommand;
        private readonly ICommand removeColumnCommand;
        private readonly ICommand exportTableDataCommand;
        private readonly ICommand importTableDataCommand;
        private readonly BlockProperty<string> tableDataParameterProperty;
        private IFileDialogService fileDialogService;
        private IMessageBoxService messageBoxService;
        /// <summary>
        /// Set while CreateTableRows fills the grid. UpdateCsvString ignores incoming CSV during
        /// that time, so loading rows does not write text back into the bound property.
        /// </summary>
        private bool isTableUpdating;
        /// <summary>
        /// Set only for the span of UpdateCsvString's assignment. PropertyValueChanged checks it so
        /// that text coming from the grid is not parsed again and used to rebuild the rows.
        /// </summary>
        private bool updateStringOnly;
        /// <summary>
        /// Becomes true when CSV arrives while every column is still a placeholder. RefreshTable
        /// then imports the stored text once no placeholder column remains, and clears the flag.
        /// </summary>
        private bool hasDefaultData;
        /// <summary>
        /// One decimal block property per column, in column order. RefreshTable builds
        /// ColumnCollection from this list, so columns are added and removed here rather than in
        /// the grid collection.
        /// </summary>
        private ObservableCollection<BlockProperty> columnBlockProperties = new ObservableCollection<BlockProperty>();
        private ObservableCollection<GridViewColumn> columnCollection = new ObservableCollection<GridViewColumn>();
        private ObservableCollection<TableBlockRow> rowData = new ObservableCollection<TableBlockRow>();
        /// <summary>
        /// Starts at 1, which is what RefreshTable computes for zero columns (count plus one).
        /// </summary>
        private int deleteColumnIndex = 1;
        private bool hideRowNumbers = true;

        #endregion // Data Members

        #region Constructors
        public TableBlock(IFileDialogService fileDialogService,
                          IMessageBoxService messageBoxService)
        {
            fileDialogService.AssertNotNull(nameof(fileDialogService));
            messageBoxService.AssertNotNull(nameof(messageBoxService));

            this.fileDialogService = fileDialogService;
            this.messageBoxService = messageBoxService;
            DisplayName = "Table Block";
            AllowRuntimeEditing = true;

            // Holds the table as CSV text. When this property is bound to a device parameter, a
            // change to its value reimports the rows (see PropertyValueChanged).
            this.tableDataParameterProperty = AddProperty("TableDataParameterProperty", string.Empty);

            // Every command is always executable. The lambda parameter is the command parameter,
            // used as a BlockProperty, a TableBlockRow or text depending on the command.
            this.addColumnCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.AddColumn();
                });

            this.removeColumnCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.RemoveColumn(changeLog as BlockProperty);
                });

            this.addRowCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.AddRow();
                });

            // The parameter is turned into a string with ToString and stored as the table's CSV
            // text.
            this.updateGridViewCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.UpdateCsvString(changeLog.ToString());
                });

            this.removeRowCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.RemoveRow(changeLog as TableBlockRow);
                });

            this.exportTableDataCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.ExportTableData(changeLog.ToString());
                });

            // The parameter is the current CSV text. It is used only if the user chooses to export
            // before the import replaces the rows.
            this.importTableDataCommand = new Command(changeLog => true,
                changeLog =>
                {
                    this.ImportTableData(changeLog.ToString());
                });

            // The base type may already supply a manager, so one is created only when none exists;
            // the column methods register properties with it.
            if (this.PropertyManager == null)
                this.PropertyManager = new BlockPropertyManager();
        }

        /// <summary>
        /// Leaves both services, all commands and the table data property unset.
        /// </summary>
        internal TableBlock()
        {
        }
        #endregion // Constructors

        #region Commands

        public ICommand AddColumnCommand => addColumnCommand;

        public ICommand RemoveColumnCommand => removeColumnCommand;

        public ICommand AddRowCommand => addRowCommand;

        public ICommand UpdateGridViewCommand => updateGridViewCommand;

        public ICommand RemoveRowCommand => removeRowCommand;

        public ICommand ExportTableDataCommand => exportTableDataCommand;

        public ICommand ImportTableDataCommand => importTableDataCommand;

        #endregion // Commands

        #region Public Members/ Overrides

        public override string BlockCategory => string.Empty;

        public override double DefaultHeight => (double)Application.Current.FindResource("wideBlockHeight");

        public override double DefaultWidth => (double)Application.Current.FindResource("wideBlockWidth");

        public override string Description => "A block that adds a data grid style table to the diagram.";

        public override Type PropertiesEditorType => typeof(TableBlockPropertiesEditor);

        public ObservableCollection<BlockProperty> ColumnBlockProperties => columnBlockProperties;

        public BlockProperty<string> TableDataParameterProperty => tableDataParameterProperty;


        public ObservableCollection<GridViewColumn> ColumnCollection
        {
            get => columnCollection;
            set
            {
                if (columnCollection != value)
                    columnCollection = value;
            }
        }

        public ObservableCollection<TableBlockRow> RowData
        {
            get => rowData;
            set
            {
                if (rowData != value)
                {
                    rowData = value;
                    OnPropertyChanged(nameof(RowData));
                }
            }
        }

        public int DeleteColumnIndex
        {
            get => deleteColumnIndex;
            set
            {
                if (deleteColumnIndex != value)
                {
                    deleteColumnIndex = value;
                    OnPropertyChanged(nameof(DeleteColumnIndex));
                }
            }
        }

        public bool IsTableUpdating
        {
            get => isTableUpdating;
            set
            {
                if (isTableUpdating != value)
                {
                    isTableUpdating = value;
                    OnPropertyChanged(nameof(IsTableUpdating));
                }
            }
        }

        public bool UpdateStringOnly
        {
            get => updateStringOnly;
            set
            {
                if (updateStringOnly != value)
                {
                    updateStringOnly = value;
                    OnPropertyChanged(nameof(UpdateStringOnly));
                }
            }
        }

        public bool HideRowNumbers
        {
            get => hideRowNumbers;
            set
            {
                if (hideRowNumbers != value)
                {
                    hideRowNumbers = value;
                    OnPropertyChanged(nameof(HideRowNumbers));
                }
            }
        }

        public bool HasDefaultData
        {
            get => hasDefaultData;
            set
            {
                if (hasDefaultData != value)
                {
                    hasDefaultData = value;
                    OnPropertyChanged(nameof(HasDefaultData));
                }
            }
        }

        /// <summary>
        /// Writes HideRowNumbers and one Column element per grid column. Id is the column's unique
        /// name, which is the block property name; ParamId is the binding path, which is the bound
        /// parameter name; Name is the header. A placeholder column has no binding, so the null
        /// path adds no ParamId attribute.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info == null)
                return;

            info.SetAttributeValue("HideRowNumbers", HideRowNumbers);
            XElement columns = new XElement("Columns");
            foreach (GridViewColumn column in ColumnCollection)
            {
                XElement element = new XElement("Column");
                element.SetAttributeValue("Id", column.UniqueName);
                element.SetAttributeValue("ParamId", ((GridViewBoundColumnBase)column).DataMemberBinding?.Path?.Path);
                element.SetAttributeValue("Name", column.Header);
                columns.Add(element);
            }
            info.Add(columns);
        }

        /// <summary>
        /// Restores columns from the Id and ParamId attributes. Name is not read because
        /// RefreshTable derives headers from the bound parameters. A column saved without ParamId
        /// falls back to a default key, and when no available parameter has that key the column
        /// comes back unbound.
        /// </summary>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info == null)
                return;

            // Keeps the current value when the attribute is absent.
            HideRowNumbers = info.AttributeValue("HideRowNumbers", this.hideRowNumbers);
            this.columnCollection.Clear();
            var columnsNode = info.Element("Columns");
            if (columnsNode != null)
            {
                foreach (XElement column in columnsNode.Elements("Column"))
                {
                    DeserializeAndBindColumn(
                        column.AttributeValue("Id", "Default ID"),
                        column.AttributeValue("ParamId", "Default Param ID"));
                }
                // Runs once after all columns are restored, so the grid is built in a single pass
                // and a deferred import can happen if every column found its parameter.
                RefreshTable();
            }
        }

        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            if (ColumnBlockProperties.Contains(blockProperty))
                OnColumnPropertyBindingChanged(blockProperty);
        }

        /// <summary>
        /// A change to the CSV property reimports the rows only when that property is bound to a
        /// device parameter and the change did not come from UpdateCsvString.
        /// </summary>
        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, tableDataParameterProperty) && tableDataParameterProperty.BindToDeviceParameter != null)
            {
                if (!UpdateStringOnly)
                    DoImportTableData(tableDataParameterProperty.Data);
            }

            base.PropertyValueChanged(blockProperty);
        }

        #endregion // Public Members/ Overrides

        #region Non-Public Functions

        /// <summary>
        /// Unbinding does not rebuild the grid; only a binding to a parameter triggers
        /// RefreshTable.
        /// </summary>
        private void OnColumnPropertyBindingChanged(BlockProperty blockProperty)
        {
            if (blockProperty.BindToDeviceParameter != null)
            {
                RefreshTable();
            }
        }

        /// <summary>
        /// A fresh GUID names the new property, so property names, and therefore column unique
        /// names, stay distinct. The column starts unbound and shows as an Unbound Column
        /// placeholder.
        /// </summary>
        private void AddColumn()
        {
            string id = Guid.NewGuid().ToString();
            var newColumnProperty = AddProperty(id, decimal.Zero);
            ColumnBlockProperties.Add(newColumnProperty);
            PropertyManager.RegisterProperty(this, newColumnProperty);
            PropertyManager.RegisterProperties(this);

            RefreshTable();
        }

        /// <summary>
        /// The property keeps the saved id as its name and is bound straight away to the available
        /// parameter whose key equals paramId. When no key matches, FirstOrDefault yields a default
        /// entry and its Value is passed instead. No RefreshTable is done here.
        /// </summary>
        private void DeserializeAndBindColumn(string columnId, string paramId)
        {
            var newColumnProperty = AddProperty(columnId, decimal.Zero);
            ColumnBlockProperties.Add(newColumnProperty);
            PropertyManager.RegisterProperty(this, newColumnProperty);

            newColumnProperty.UpdateBindToDeviceParameter(Device, PropertyManager.AvailableDeviceParameters
                .FirstOrDefault(dps => dps.Key == paramId).Value);
        }

        /// <summary>
        /// Removes the column's property from the column list, the manager and the block, then
        /// rebuilds the grid. The existing row objects are left as they are.
        /// </summary>
        private void RemoveColumn(BlockProperty blockProperty)
        {
            ColumnBlockProperties.Remove(blockProperty);
            PropertyManager.DeregisterProperty(this, blockProperty);
            RemoveProperty(blockProperty);

            RefreshTable();
        }

        /// <summary>
        /// Only the row collection changes; the CSV property is not updated here.
        /// </summary>
        private void RemoveRow(TableBlockRow tableRow)
        {
            RowData.Remove(tableRow);
        }

        /// <summary>
        /// Adds a row prefilled with each bound parameter's current value. It does nothing while
        /// any column is unbound, because the lookup below reads BindToDeviceParameter.Name for
        /// every column property. Columns are matched to properties by header, which RefreshTable
        /// sets to the parameter name.
        /// </summary>
        private void AddRow()
        {
            if (ColumnBlockProperties.Any(bp => bp.BindToDeviceParameter == null))
                return;
            var row = new TableBlockRow();
            ColumnCollection.ForEach((c) =>
            {
                var prop = ColumnBlockProperties.First(bp => bp.BindToDeviceParameter.Name == c.Header.ToString());
                row.AddPropertyValue(c.Header.ToString(), prop.BindToDeviceParameter.Data);
            });
            RowData.Add(row);
        }
        /// <summary>
        /// Ignored during a table load. Otherwise the text is stored with UpdateStringOnly raised,
        /// and the finally block lowers the flag even if the assignment throws.
        /// </summary>
        private void UpdateCsvString(string tableCsvData)
        {
            if (IsTableUpdating)
                return;
            try
            {
                UpdateStringOnly = true;
                TableDataParameterProperty.Data = tableCsvData;
            }
            finally
            {
                UpdateStringOnly = false;
            }
        }
        /// <summary>
        /// Rebuilds every grid column from ColumnBlockProperties in order: a bound property gets a
        /// typed column and an unbound one gets a placeholder headed Unbound Column. For example,
        /// two bound properties and one unbound give three columns and a DeleteColumnIndex of 4.
        /// </summary>
        private void RefreshTable()
        {
            if (ColumnCollection.Count != 0)
                ColumnCollection.Clear();

            ColumnBlockProperties.ForEach((i, tc) =>
            {
                if (tc.BindToDeviceParameter != null)
                {
                    CreateColumnToAdd(tc);
                }
                else
                {
                    ColumnCollection.Add(new BindableMaxMinColumn
                    {
                        Header = "Unbound Column"
                    });
                }
            });

            DeleteColumnIndex = ColumnCollection.Count + 1;

            // A pending import waits until no placeholder column remains, because
            // DoImportTableData compares the CSV headers with the current headers.
            if (HasDefaultData)
            {
                if (ColumnCollection.Any(c => c.Header.ToString().EqualsOrdinal("Unbound Column", true)) == false)
                {
                    DoImportTableData(TableDataParameterProperty.Data);
                    HasDefaultData = false;
                }
            }
        }

        /// <summary>
        /// Picks the column kind. A parameter with a range validator gets a BindableMaxMinColumn
        /// carrying its min and max as text, a bool parameter gets a check box column, and anything
        /// else gets a plain data column. In every case the binding path and header are the
        /// parameter name, which is also the key TableBlockRow values are stored under; the unique
        /// name is the block property name.
        /// </summary>
        private void CreateColumnToAdd(BlockProperty tc)
        {
            var rangeValidator = new RangeValidatorType();
            if (TryGetRangeValidator(tc, out rangeValidator))
            {
                ColumnCollection.Add(new BindableMaxMinColumn
                {
                    DataMemberBinding = new Binding(tc.BindToDeviceParameter.Name),
                    Header = tc.BindToDeviceParameter.Name,
                    UniqueName = tc.Name,
                    DataType = tc.BindToDeviceParameter.DataType,
                    MaxValue = rangeValidator != null ? rangeValidator.Max : string.Empty,
                    MinValue = rangeValidator != null ? rangeValidator.Min : string.Empty
                });
            }
            else
            {
                if (tc.BindToDeviceParameter.DataType == typeof(bool))
                {
                    ColumnCollection.Add(new GridViewCheckBoxColumn
                    {
                        DataMemberBinding = new Binding(tc.BindToDeviceParameter.Name),
                        Header = tc.BindToDeviceParameter.Name,
                        UniqueName = tc.Name,
                        DataType = tc.BindToDeviceParameter.DataType
                    });
                }
                else
                {
                    ColumnCollection.Add(new GridViewDataColumn
                    {
                        DataMemberBinding = new Binding(tc.BindToDeviceParameter.Name),
                        Header = tc.BindToDeviceParameter.Name,
                        UniqueName = tc.Name,
                        DataType = tc.BindToDeviceParameter.DataType
                    });
                }
            }
        }

        /// <summary>
        /// Reads a public property by name through reflection and gives null when the type has no
        /// such property, so validators can be read without knowing their concrete type.
        /// </summary>
        private object GetPropertyValue(Type type, string propertyName, object parameter)
        {
            var propInfo = type.GetProperties().FirstOrDefault(p => p.Name == propertyName);

            return propInfo?.GetValue(parameter);
        }

        /// <summary>
        /// Min and Max are read by name from whatever validator object is attached and turned into
        /// strings. Either may be null if the property is missing or its value is null.
        /// </summary>
        private bool TryGetRangeValidator(BlockProperty tc, out RangeValidatorType rangeValidator)
        {
            if  (tc.BindToDeviceParameter.Validator.Type == ValidatorType.Range)
            {
                var type = tc.BindToDeviceParameter.Validator.GetType();
                rangeValidator = new RangeValidatorType
                {
                    Min = GetPropertyValue(type, "Min", tc.BindToDeviceParameter.Validator)?.ToString(),
                    Max = GetPropertyValue(type, "Max", tc.BindToDeviceParameter.Validator)?.ToString()
                };
                return true;
            }

            rangeValidator = null;
            return false;
        }

        /// <summary>
        /// With rows present, the user chooses: Yes exports the given CSV text to a file first and
        /// then imports, No imports directly, and Cancel stops. Closing the export dialog without
        /// choosing a path does not stop the import.
        /// </summary>
        private void ImportTableData(string csvData)
        {
            if (RowData.Count > 0)
            {
                var messageParameters = InitializeOverwriteMessageBoxParameters();
                var result = messageBoxService.ShowMessageBox(messageParameters);
                if (result == MessageBoxResult.Yes)
                {
                    ExportTableData(csvData);
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            DoImportTableDataFromFile();
        }

        private void DoImportTableDataFromFile()
        {
            // If the open dialog is cancelled, ReadCsvFile returns an empty string and
            // DoImportTableData then does nothing.
            string csvString = ReadCsvFile();

            DoImportTableData(csvString);
        }

        /// <summary>
        /// Empty or null text is ignored. The CSV headers must equal the current column headers in
        /// the same order, or a warning is shown. The exception is when every column is a
        /// placeholder, which also holds when there are no columns; then the import is deferred by
        /// setting HasDefaultData. Matching text is converted on the UI thread with IsTableUpdating
        /// raised.
        /// </summary>
        private void DoImportTableData(string csvDataToImport)
        {
            CsvTable csvTable = string.IsNullOrEmpty(csvDataToImport) ? null : new CsvTable(csvDataToImport);
            if (csvTable != null)
            {
                var columns = ColumnCollection?.Select(c => c.Header.ToString()).ToArray();
                if (columns == null)
                {
                    messageBoxService.Show("No columns have been defined for this table!", "Error Importing CSV File", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (csvTable.ColumnsHeaders.SequenceEqual(columns) == false)
                {
                    // If this is a clean block, allow auto import upon load.
                    if (columns.All(h => h.EqualsOrdinal("Unbound Column", true)))
                    {
                        HasDefaultData = true;
                        return;
                    }

                    messageBoxService.Show($"The selected csv file is not compatible with the current table block.\nPlease ensure you are using a file with the correct column and data format!", "Can't Importing CSV File", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Dispatcher.Invoke runs the load synchronously on the UI thread, which owns the
                // bound RowData collection. A conversion error surfaces as NotSupportedException
                // and is shown as a warning, and the existing rows stay in place.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        try
                        {
                            IsTableUpdating = true;
                            CreateTableRows(csvTable);
                        }
                        catch (NotSupportedException x)
                        {
                            messageBoxService.Show($"{x.Message}\n\nThe csv string being parsed may contain invalid data for the table block.\nEnsure that all table data is in the correct format.", "Error Creating Table", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        finally
                        {
                            IsTableUpdating = false;
                        }
                    }));
            }
        }

        /// <summary>
        /// Builds rows in parallel. For every bound column, the cell text under that header is
        /// converted with the TypeConverter for the column's data type and stored under the header.
        /// Results go into a preallocated array by row index, so row order matches the CSV whatever
        /// order the rows finish in.
        /// </summary>
        private void CreateTableRows(CsvTable csvTable)
        {
            var importRowData = new TableBlockRow[csvTable.RowCount];
            Dictionary<string, Type> columnTypesLookup = new Dictionary<string, Type>();

            // Only bound columns have a DataType. Column headers act as lookup keys, so two
            // columns bound to the same parameter name share one entry here.
            ColumnCollection.OfType<GridViewBoundColumnBase>().ForEach((c) => 
                columnTypesLookup[c.Header.ToString()] = c.DataType);

            ExceptionExtensions.ThrowOnError<NotSupportedException>(() => {
                Parallel.For(0, csvTable.RowCount, (rowIndex) =>
                {
                    var blockRow = new TableBlockRow();
                    columnTypesLookup.ForEach((entry) =>
                    {
                        var type = entry.Value;
                        var columnHeaderName = entry.Key;
                        TypeConverter converter = TypeDescriptor.GetConverter(type);

                        string cellData = null;
                        // Reads from the shared CsvTable are serialized with a lock.
                        lock (csvTable)
                        {
                            cellData = csvTable.GetCellData<string>(columnHeaderName, rowIndex);
                        }
                        object importedValue = converter.ConvertFromString(cellData);
                        blockRow.AddPropertyValue(columnHeaderName, importedValue);

                    });
                    lock (importRowData)
                    {
                        importRowData[rowIndex] = blockRow;
                    }
                });
                // Assigned only after every row has converted, so a failure leaves RowData
                // unchanged.
                RowData = new ObservableCollection<TableBlockRow>(importRowData);
            },
                (inner) => new NotSupportedException(inner.Message.Contains("one or more errors", true)
                    ? $"{inner.Message}:\n {inner.InnerException.Message}"
                    : inner.Message, inner));
        }

        /// <summary>
        /// Returns the file's whole remaining text through ReadToEnd, which hands back raw text
        /// without splitting fields; CsvTable does the parsing. Returns an empty string when the
        /// dialog is cancelled.
        /// </summary>
        private string ReadCsvFile()
        {
            string importFile = OpenCsvFile();
            string csvString;
            if (importFile != null)
            {
                using (TextFieldParser parser = new TextFieldParser(importFile))
                {

                    parser.SetDelimiters(new string[] { "," });
                    parser.TextFieldType = FieldType.Delimited;
                    csvString = parser.ReadToEnd();
                }
            }
            else
            {
                return string.Empty;
            }
            return csvString;
        }

        /// <summary>
        /// Writes the text to the chosen path, replacing any existing file. Nothing is written if
        /// the save dialog is cancelled.
        /// </summary>
        private void ExportTableData(string csvData)
        {
            string filepath;
            CreateFilePath("CSV", "*.csv", out filepath);

            if (filepath != null)
            {
                System.IO.File.WriteAllText(filepath, csvData);
            }
        }

        /// <summary>
        /// filepath stays null unless the save dialog reports success.
        /// </summary>
        private void CreateFilePath(string fileType, string extension, out string filepath)
        {
            filepath = null;
            var parameters = InitializeSaveDialogParameters(fileType, extension);

            if (fileDialogService.ShowSaveFileDialog(parameters))
            {
                filepath = parameters.FilePath;
            }
        }

        private string OpenCsvFile()
        {
            var parameters = InitializeOpenDialogParameters("CSV", "*.csv");

            if (fileDialogService.ShowOpenFileDialog(parameters))
            {
                return parameters.FilePath;
            }
            return null;
        }

        /// <summary>
        /// Both the open and the save dialog start in the default export data folder and filter on
        /// the given file type.
        /// </summary>
        private OpenFileDialogParameters InitializeOpenDialogParameters(string fileType, string extension)
        {
            var parameters = new OpenFileDialogParameters
            {
                InitialDirectory = System.IO.Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder),
                Title = "Import Table Data from CSV"
            };
            parameters.FilterEntries.Add(FilterEntry.Create(fileType, extension));
            return parameters;
        }

        private SaveFileDialogParameters InitializeSaveDialogParameters(string fileType, string extension)
        {
            var parameters = new SaveFileDialogParameters
            {
                InitialDirectory = System.IO.Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder),
                Title = "Export Table Data to CSV"
            };
            parameters.FilterEntries.Add(FilterEntry.Create(fileType, extension));
            return parameters;
        }

        /// <summary>
        /// Used by ImportTableData: Yes means export first, No means import without saving, and
        /// Cancel means abort.
        /// </summary>
        private MessageBoxParameters InitializeOverwriteMessageBoxParameters()
        {
            return new MessageBoxParameters
                ($"Importing data will clear the current data from the table.\nWould you like to export the current data before importing new data?",
                 "Save Current Table Data",
                 MessageBoxButton.YesNoCancel,
                 MessageBoxImage.Question);
        }

        #endregion//Non-Public Functions
    }
}
