/*
 * Keeps a grid of rows whose columns are block properties bound to device parameters, and mirrors
 * the grid as CSV text in TableData and in the table-data block property. Each bound property
 * gives one DataColumn, named after its parameter and typed by it, kept in a lookup keyed by the
 * property name. GetTableColumns rebuilds the DataTable's columns from that lookup in the order of
 * ColumnBlockProperties. Every row add, change or delete regenerates the CSV through
 * TableRowChanged and UpdateTableData in property-only mode, while parsing CSV in full mode
 * replaces the rows. Saved XML holds the CSV text plus property/parameter id pairs; columns are
 * rebuilt once a device is available, and only then is the CSV parsed back into rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.VisualBasic.FileIO;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that will display data from and to a datagrid control.
    /// </summary>
    public class TableBlockV2 : Block
    {
        private readonly IFileDialogService fileDialogService;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Named "TableCollection"; its DefaultView is what ColumnCollection exposes to the grid.
        /// </summary>
        private readonly DataTable table;
        /// <summary>
        /// Keyed by block property name; every DataColumn name in it is unique, as
        /// AddColumnToLookup enforces.
        /// </summary>
        private Dictionary<string, DataColumn> columnLookup = new Dictionary<string, DataColumn>();
        /// <summary>
        /// Saved block XML, held when deserialization has to wait for a device before the columns
        /// can be built.
        /// </summary>
        private XElement info;
        private DataView columnCollection;
        /// <summary>
        /// CSV text with a header line of column names followed by one line per row.
        /// </summary>
        private string tableData;
        private bool hideRowNumbers = true;
        /// <summary>
        /// True from the start of DeserializeBlockInformation until the columns are built, so that
        /// per-column table rebuilds are skipped and the deferred build in OnPropertyChanged can
        /// run.
        /// </summary>
        private bool isDeserializing;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableBlockV2"/> class.
        /// </summary>
        /// <param name="fileDialogService">The file dialog service.</param>
        /// <param name="messageBoxService">A message box service for user feedback.</param>
        public TableBlockV2(IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
        {
            // Both services are required because import and export go through dialogs and message
            // boxes.
            fileDialogService.AssertNotNull(nameof(fileDialogService));
            messageBoxService.AssertNotNull(nameof(messageBoxService));

            this.fileDialogService = fileDialogService;
            this.messageBoxService = messageBoxService;

            this.DisplayName = "Table Block";
            this.AllowRuntimeEditing = true;
            // Holds the same CSV text as TableData; when it is bound to a device parameter, a new
            // value there is parsed into rows by PropertyValueChanged.
            this.TableDataParameterProperty = this.AddProperty(nameof(this.TableDataParameterProperty), string.Empty);
            this.table = new DataTable("TableCollection");
            // Every row add, change or delete in the table regenerates TableData through this
            // handler.
            this.table.RowChanged += new System.Data.DataRowChangeEventHandler(this.TableRowChanged);

            // Every command here can always execute; only its execute action differs.
            this.AddColumnCommand = new Command(
                  o =>
                  {
                      return true;

                  },
                   o =>
                   {
                       this.AddColumnBlockProperty();
                   });

            this.RemoveColumnCommand = new Command(
                o =>
                {
                    return true;
                },
                 o =>
                 {
                     // The command parameter is expected to be the column's BlockProperty.
                     this.RemoveColumn(o as BlockProperty);
                 });

            this.AddRowCommand = new Command(
                 o =>
                 {
                     return true;

                 },
                   o =>
                   {
                       this.AddRow();
                   });

            this.RemoveRowCommand = new Command(
                o =>
                {
                    return true;
                },
                o =>
                {
                    // The command parameter is expected to be the grid row's DataRowView.
                    this.RemoveRow(o as DataRowView);
                });

            this.ExportTableDataCommand = new Command(
             o =>
             {
                 return true;

             },
               o =>
               {
                   // The parameter is the CSV text to write out; a null parameter makes ToString
                   // throw.
                   this.ExportTableData(o.ToString());
               });

            this.ImportTableDataCommand = new Command(
                o =>
                {
                    return true;
                },
                 o =>
                 {
                     // The parameter's text is only written out if the user chooses to save before
                     // importing; the imported rows come from a file picked in a dialog.
                     this.ImportTableData(o.ToString());
                 });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableBlockV2"/> class. This constructor is required for serialization.
        /// </summary>
        internal TableBlockV2()
        {
        }
        /// <summary>
        /// Gets the add column command.
        /// </summary>
        /// <value>
        /// The add column command.
        /// </value>
        public System.Windows.Input.ICommand AddColumnCommand { get; }

        /// <summary>
        /// Gets the remove column command.
        /// </summary>
        /// <value>
        /// The remove column command.
        /// </value>
        public System.Windows.Input.ICommand RemoveColumnCommand { get; }

        /// <summary>
        /// Gets the add row command.
        /// </summary>
        /// <value>
        /// The add row command.
        /// </value>
        public System.Windows.Input.ICommand AddRowCommand { get; }

        /// <summary>
        /// Gets the remove row command.
        /// </summary>
        /// <value>
        /// The remove row command.
        /// </value>
        public System.Windows.Input.ICommand RemoveRowCommand { get; }

        /// <summary>
        /// Gets the export table data command.
        /// </summary>
        /// <value>
        /// The export table data command.
        /// </value>
        public System.Windows.Input.ICommand ExportTableDataCommand { get; }

        /// <summary>
        /// Gets the import table data command.
        /// </summary>
        /// <value>
        /// The import table data command.
        /// </value>
        public System.Windows.Input.ICommand ImportTableDataCommand { get; }

        /// <inheritdoc />
        public override string BlockCategory => string.Empty;

        /// <inheritdoc />
        public override double DefaultHeight => (double)System.Windows.Application.Current.FindResource("wideBlockHeight");

        /// <inheritdoc />
        public override double DefaultWidth => (double)System.Windows.Application.Current.FindResource("wideBlockWidth");

        /// <inheritdoc />
        public override string Description => "A block that adds a data grid style table to the diagram.";

        /// <inheritdoc />
        public override Type PropertiesEditorType => typeof(TableBlockV2PropertiesEditor);

        /// <summary>
        /// Gets the table data parameter property.
        /// </summary>
        /// <value>
        /// The table data parameter property.
        /// </value>
        public BlockProperty<string> TableDataParameterProperty { get; }

        /// <summary>
        /// Gets the column collection.
        /// </summary>
        /// <value>
        /// The column collection.
        /// </value>
        public System.Data.DataView ColumnCollection
        {
            get
            {
                return this.columnCollection;
            }

            set
            {
                // Only a new instance raises a change, so GetTableColumns sets null and then
                // DefaultView to make the grid drop and regenerate its columns.
                if (!ReferenceEquals(this.columnCollection, value))
                {
                    this.columnCollection = value;
                    this.OnPropertyChanged(nameof(this.ColumnCollection));
                }
            }
        }

        /// <summary>
        /// Gets the column block properties.
        /// </summary>
        /// <value>
        /// The column block properties.
        /// </value>
        public ObservableCollection<BlockProperty> ColumnBlockProperties { get; } = new ObservableCollection<BlockProperty>();

        /// <summary>
        /// Gets the table data.
        /// </summary>
        /// <value>
        /// The table data.
        /// </value>
        public string TableData
        {
            get
            {
                return this.tableData;
            }

            set
            {
                // This is an ordinal comparison, unlike the case-insensitive check in
                // PropertyValueChanged.
                if (!string.Equals(this.tableData, value))
                {
                    this.tableData = value;
                    this.OnPropertyChanged(nameof(this.TableData));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to hide the row number column.
        /// </summary>
        public bool HideRowNumbers
        {
            get
            {
                return this.hideRowNumbers;
            }

            set
            {
                if (this.hideRowNumbers != value)
                {
                    this.hideRowNumbers = value;
                    this.OnPropertyChanged(nameof(this.HideRowNumbers));
                }
            }
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Deferred column build: it runs when the Device arrives during deserialization and no
            // columns exist yet. Once DeserializeColumnInfo clears isDeserializing, later Device
            // changes do not run it again.
            if (propertyName.EqualsIgnoreCase(nameof(this.Device)) && this.isDeserializing && this.Device != null && this.columnLookup.Count == 0)
            {
                this.DeserializeColumnInfo(this.info);
            }
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Rows are saved as the CSV text, columns as property/parameter id pairs; column
                // types are not written and come back from the device parameters on load.
                info.SetAttributeValue("HideRowNumbers", this.HideRowNumbers);

                info.SetAttributeValue("TableData", this.TableData);

                XElement columnProperties = new XElement("ColumnProperties");

                foreach (BlockProperty column in this.ColumnBlockProperties)
                {
                    XElement columnProperty = new XElement("ColumnProperty");
                    columnProperty.SetAttributeValue("PropertyId", column.Name);
                    columnProperty.SetAttributeValue("ParamId", column.BindToDeviceParameterId);
                    columnProperties.Add(columnProperty);
                }

                info.Add(columnProperties);
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Set before the base call so that columns added during loading do not rebuild the
                // table one at a time.
                this.isDeserializing = true;
                base.DeserializeBlockInformation(info);
                // A missing attribute keeps the current value as the default.
                this.HideRowNumbers = info.AttributeValue(nameof(this.HideRowNumbers), this.hideRowNumbers);
                this.TableData = info.AttributeValue(nameof(this.TableData), this.tableData);

                // Without a property manager the column properties cannot be registered yet, so
                // the XML is kept for OnPropertyChanged.
                if (this.PropertyManager == null)
                {
                    this.info = info;
                }
                else
                {
                    this.DeserializeColumnInfo(info);
                }
            }
        }

        /// <inheritdoc />
        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            if (this.ColumnBlockProperties.Contains(blockProperty))
            {
                // Rebinding builds a new DataColumn under the same lookup key; GetTableColumns
                // does not carry over values from the replaced column object, so that column's
                // cells are lost.
                this.CreateColumnFromParameter(blockProperty.Name, blockProperty.BindToDeviceParameter);
            }
        }

        /// <inheritdoc />
        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, this.TableDataParameterProperty) && this.TableDataParameterProperty.BindToDeviceParameter != null)
            {
                // The text is parsed only when it differs from TableData ignoring case. This also
                // stops UpdateTableData's own write to this property from triggering a second
                // parse.
                if (!string.Equals(this.TableDataParameterProperty.Data, this.TableData, StringComparison.InvariantCultureIgnoreCase))
                {
                    var reader = new StringReader(this.TableDataParameterProperty.Data);
                    this.UpdateTableData(reader);
                }
            }
        }

        private void AddColumnBlockProperty()
        {
            // A GUID gives each column property a unique name and lookup key; no DataColumn exists
            // until the property is bound to a parameter.
            string propName = Guid.NewGuid().ToString();
            var blockProp = this.AddProperty(propName, default(decimal));
            this.ColumnBlockProperties.Add(blockProp);

            this.PropertyManager.RegisterProperty(this, blockProp);
            this.PropertyManager.RegisterProperties(this);
        }

        private void AddColumnBlockPropertyFromXml(string blockPropertyName, IDeviceParameter parameter)
        {
            // The saved name is reused so the property matches the lookup key that
            // CreateColumnFromParameter has just used.
            var blockProp = this.AddProperty(blockPropertyName, default(decimal));
            this.ColumnBlockProperties.Add(blockProp);
            this.PropertyManager.RegisterProperty(this, blockProp);
            blockProp.UpdateBindToDeviceParameter(this.Device, parameter);
        }

        private void AddColumnToLookup(string blkPropertyName, DataColumn column)
        {
            try
            {
                // An existing key is replaced, which happens when a column property is rebound.
                if (this.columnLookup.ContainsKey(blkPropertyName))
                {
                    this.columnLookup[blkPropertyName] = column;
                }
                else
                {
                    // Two different properties bound to parameters with the same name would give
                    // duplicate DataColumn names, so this is rejected.
                    if (this.columnLookup.Values.Any(c => c.ColumnName.EqualsOrdinal(column.ColumnName)))
                    {
                        // Handle duplicate parameter names
                        throw new ArgumentException("An element with the same name already exists in the column lookup!");
                    }

                    this.columnLookup.Add(blkPropertyName, column);
                }

                // During deserialization the table is built once, at the end of
                // DeserializeColumnInfo.
                if (!this.isDeserializing)
                {
                    this.GetTableColumns();
                }
            }
            catch (ArgumentException e)
            {
                // Callers receive an ArgumentException carrying only the message of the one
                // caught.
                throw new ArgumentException(e.Message);
            }
        }

        private void RemoveColumn(BlockProperty blockProperty)
        {
            // The name is read first because the property is removed from the block before the
            // lookup entry is dropped.
            string name = blockProperty.Name;
            this.ColumnBlockProperties.Remove(blockProperty);
            this.PropertyManager.DeregisterProperty(this, blockProperty);
            this.RemoveProperty(blockProperty);
            this.RemoveColumnFromLookup(name);
        }

        private void RemoveColumnFromLookup(string blockPropertyName)
        {
            // An unknown name is simply ignored, and the columns are still rebuilt.
            this.columnLookup.Remove(blockPropertyName);
            this.GetTableColumns();
        }

        private void DeserializeColumnInfo(XElement info)
        {
            // Entries are processed in saved order; each one builds a column, then adds its block
            // property unless one with that name (ignoring case) already exists.
            XElement colProperties = info.Element("ColumnProperties");
            if (colProperties != null)
            {
                foreach (XElement colProperty in colProperties.Elements("ColumnProperty"))
                {
                    // Missing ids fall back to placeholder strings, which are then used as the
                    // lookup key and parameter id.
                    string propId = colProperty.AttributeValue<string>("PropertyId", "Unknown Property");
                    string paramId = colProperty.AttributeValue<string>("ParamId", "Unknown Param");
                    var parameter = this.Device.Parameters[paramId];
                    // A null parameter creates no column, but the block property is still added.
                    this.CreateColumnFromParameter(propId, parameter);
                    if (!this.ColumnBlockProperties.Any(c => c.Name.EqualsOrdinal(propId, ignoreCase: true)))
                    {
                        this.AddColumnBlockPropertyFromXml(propId, parameter);
                    }
                }
            }

            // Single rebuild after all columns are in the lookup, ordered by
            // ColumnBlockProperties.
            this.GetTableColumns();

            // Cleared before the rows are loaded, so that later column changes rebuild the table
            // again.
            this.isDeserializing = false;
            if (!string.IsNullOrEmpty(this.TableData))
            {
                // The rows are filled only now, because UpdateTableData maps fields to columns by
                // position and needs the columns in place.
                this.UpdateTableData(new StringReader(this.TableData));
            }
        }

        private void CreateColumnFromParameter(string blockPropertyName, IDeviceParameter parameter)
        {
            if (parameter != null)
            {
                string columnName = parameter.Name;
                Type dataType = parameter.DataType;
                // The parameter's value at the time the column is created becomes the column
                // default, so rows added by AddRow start with it.
                object defaultValue = parameter.Data;

                DataColumn newColumn = new DataColumn(columnName, dataType)
                {
                    DefaultValue = defaultValue
                };
                this.AddColumnToLookup(blockPropertyName, newColumn);
            }
        }

        private void GetTableColumns()
        {
            // Each row's values are snapshotted per DataColumn object, because clearing the
            // columns discards the cell data.
            var savedRows = this.table.Rows.Cast<DataRow>()
                .Select(r => this.table.Columns.Cast<DataColumn>().ToDictionary(c => c, c => r[c]))
                .ToList();
            this.table.Columns.Clear();

            this.ColumnCollection = null;  // Clears the datagrid columns

            // Order columns based on column block properties order in the ColumnBlockProperties collection
            var orderedColumnNames = this.ColumnBlockProperties.Select(bp => bp.Name).ToList();
            // Keys are sorted by their position in ColumnBlockProperties; a key missing from that
            // collection gets index -1 and sorts first. For example, with properties [p1, p2] and
            // a lookup holding p2 then p1, the table gets columns p1, p2.
            this.columnLookup = this.columnLookup.OrderBy(columnItem => orderedColumnNames.IndexOf(columnItem.Key))
                .ToDictionary(item => item.Key, item => item.Value);

            // Add ordered columns to datagrid
            this.columnLookup.ForEach(column =>
            {
                this.table.Columns.Add(column.Value);
            });

            // Cell values of columns that are still in the table are put back into their rows.
            for (int i = 0; i < savedRows.Count && i < this.table.Rows.Count; i++)
            {
                // Saved values are matched to rows by position, only over rows present both before
                // and after.
                DataRow row = this.table.Rows[i];
                // Each EndEdit raises RowChanged with Change, so TableData is regenerated once per
                // restored row.
                row.BeginEdit();
                foreach (var saved in savedRows[i].Where(s => s.Key.Table == this.table))
                {
                    row[saved.Key] = saved.Value;
                }

                row.EndEdit();
            }

            // Re-exposing the view lets the grid build its columns again after the null assignment
            // above.
            this.ColumnCollection = this.table.DefaultView;
        }

        private void RemoveRow(DataRowView dataView)
        {
            var r = dataView.Row;
            this.table.Rows.Remove(r);
            // Property-only mode rewrites the CSV text from the remaining rows without clearing
            // the table.
            this.UpdateTableData(new StringReader(this.GetUpdatedCsvString()), true);
        }

        private void AddRow()
        {
            DataRow row = this.table.NewRow();
            // The add fires RowChanged, which appends a line to TableData; empty cells take the
            // column defaults.
            this.table.Rows.Add(row);
        }

        private void UpdateTableData(TextReader textReader, bool updatePropertyOnly = false)
        {
            string[] fields;

            StringBuilder sb = new StringBuilder();

            // Full mode replaces every row; property-only mode leaves the rows and only rebuilds
            // the stored CSV text.
            if (!updatePropertyOnly)
            {
                this.table.Clear();  // Clear and reset the table data
            }

            // Disposing the parser also disposes the reader passed in, including a file stream
            // reader.
            using (var parser = new TextFieldParser(textReader))
            {
                try
                {
                    parser.SetDelimiters(",");
                    parser.TextFieldType = FieldType.Delimited;

                    while (!parser.EndOfData)
                    {
                        // Process headers
                        if (parser.LineNumber == 1)
                        {
                            // The first record is a header; it is copied into the text but not
                            // used to name or map the columns.
                            fields = parser.ReadFields();
                            sb.AppendLine(JoinCsvFields(fields));
                        }
                        else
                        {
                            fields = parser.ReadFields();
                            if (!updatePropertyOnly)
                            {
                                // Add new rows
                                DataRow newDataRow = this.table.NewRow();
                                // Fields map to columns by position, not by header name. A line
                                // with more fields than there are columns throws
                                // IndexOutOfRangeException, which is reported below as a CSV
                                // format problem.
                                fields.ForEach((i, cellData) =>
                                {
                                    newDataRow[this.table.Columns[i]] = cellData;
                                });
                                // Adding the row fires RowChanged, which regenerates TableData
                                // from the table while parsing is still in progress; the
                                // assignment after the loop then replaces it.
                                this.table.Rows.Add(newDataRow);
                            }

                            // The text is rebuilt by joining fields with commas, quoting a field
                            // that needs it, so it stays one field the next time it is parsed.
                            sb.AppendLine(JoinCsvFields(fields));
                        }
                    }

                    // TableData is assigned first, so when the property takes the same text,
                    // PropertyValueChanged finds the two equal and does not parse it again.
                    this.TableDataParameterProperty.Data = this.TableData = sb.ToString();
                }
                catch (IndexOutOfRangeException e)
                {
                    // Only these exception types are wrapped with user-facing messages; any other
                    // exception passes through unchanged.
                    throw new InvalidOperationException("Table could not be created, index out of range detected, ensure that the csv string format is correct!", e);
                }
                catch (MalformedLineException e)
                {
                    throw new InvalidOperationException("Table could not be created, error occured parsing the csv string!", e);
                }
                catch (IOException e)
                {
                    throw new IOException("Table could not be created, file IO error occurred!", e);
                }
                catch (OutOfMemoryException e)
                {
                    throw new OutOfMemoryException("Table could not be created, out of memory exception occured reading table data stream!", e);
                }
            }
        }

        private void TableRowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Change || e.Action == DataRowAction.Add || e.Action == DataRowAction.Delete)
            {
                // The CSV is built from the table's current rows and then normalised through the
                // parser without touching the rows that raised the event.
                this.UpdateTableData(new StringReader(this.GetUpdatedCsvString()), true);
            }
        }

        private string GetUpdatedCsvString()
        {
            StringBuilder sb = new StringBuilder();
            // The header is the column names in table order, which matches the positional mapping
            // used when parsing.
            IEnumerable<string> columns = this.table.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            sb.AppendLine(JoinCsvFields(columns));

            foreach (DataRow row in this.table.Rows)
            {
                // DBNull values become empty strings, so an empty cell is written as an empty
                // field.
                IEnumerable<String> fields = row.ItemArray.Select(field => field.ToString());
                sb.AppendLine(JoinCsvFields(fields));
            }
            // TableData is set here too, before UpdateTableData stores its parsed copy.
            this.TableData = sb.ToString();
            return this.TableData;
        }

        /// <summary>
        /// For example, a, b and "x" are joined to a,b and "x" as they are; a,b becomes "a,b" and
        /// say "hi" becomes "say ""hi""". A null field is written as empty.
        /// </summary>
        internal static string JoinCsvFields(IEnumerable<string> fields)
        {
            // A field holding a comma, a quote or a line break is quoted, so it reads back as one field.
            return string.Join(",", fields.Select(field => field != null && field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0
                ? "\"" + field.Replace("\"", "\"\"") + "\""
                : field));
        }

        private void ImportTableData(string csvData)
        {
            // An empty table is imported without asking.
            if (this.table.Rows.Count > 0)
            {
                MessageBoxParameters overwritePrompt = this.InitializeOverwriteMessageBoxParameters();
                var result = this.messageBoxService.ShowMessageBox(overwritePrompt);

                if (result == MessageBoxResult.Yes)
                {
                    // Yes saves the given CSV text to a file first and then goes on to import; No
                    // imports straight away.
                    this.ExportTableData(csvData);
                }

                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // When the import reports failure, the user is shown a generic error message.
            if (!ExceptionExtensions.TryExecute(() =>
            {
                this.DoImportTableDataFromFile();
            }, true, "Importing data to the table block from a file failed."))
            {
                MessageBoxParameters invalidFileMsgParameters = new MessageBoxParameters(
                "File couldn't be loaded." + Environment.NewLine +
                "Make sure the file is not open in another application and that its data format is correct." + Environment.NewLine +
                "Use Report Issue button for further support.",
                "Error loading file",
                MessageBoxButton.OK,
                MessageBoxImage.Error);

                this.messageBoxService.ShowMessageBox(invalidFileMsgParameters);
            }
        }

        private void DoImportTableDataFromFile()
        {
            // Nothing is cleared or read until a path has been chosen.
            var fileSystem = new FileStreamProvider();
            string filepath = this.OpenCsvFile();
            // The table is only cleared once a file was chosen. Cancelling the dialog leaves the
            // table as it was.
            if (!string.IsNullOrEmpty(filepath))
            {
                // UpdateTableData in full mode also clears the table, so this only empties the
                // rows earlier.
                this.table.Clear();
                using (var stream = fileSystem.CreateStream(filepath, FileStreamParameters.DefaultRead))
                {
                    this.UpdateTableData(new StreamReader(stream));
                }
            }
        }

        private void ExportTableData(string csvData)
        {
            string filepath;
            // Null means the save dialog was cancelled, and nothing is written.
            this.CreateFilePath("CSV", "*.csv", out filepath);
            if (filepath != null)
            {
                // An existing file at this path is overwritten.
                File.WriteAllText(filepath, csvData);
            }
        }

        private void CreateFilePath(string fileType, string extension, out string filepath)
        {
            filepath = null;
            var saveFileParameters = this.InitializeSaveDialogParameters(fileType, extension);
            // The path is read from the parameters object only after the dialog reports success.
            if (this.fileDialogService.ShowSaveFileDialog(saveFileParameters))
            {
                filepath = saveFileParameters.FilePath;
            }
        }

        private string OpenCsvFile()
        {
            var openFileParameters = this.InitializeOpenDialogParameters("CSV", "*.csv");
            if (this.fileDialogService.ShowOpenFileDialog(openFileParameters))
            {
                return openFileParameters.FilePath;
            }

            // Null tells DoImportTableDataFromFile that the dialog was cancelled.
            return null;
        }

        private OpenFileDialogParameters InitializeOpenDialogParameters(string fileType, string extension)
        {
            OpenFileDialogParameters parameters = new OpenFileDialogParameters();
            parameters.FilterEntries.Add(FilterEntry.Create(fileType, extension));
            // The open and save dialogs both start in the default export data folder.
            parameters.InitialDirectory = Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder);
            parameters.Title = "Import Table Data from CSV";
            return parameters;
        }

        private SaveFileDialogParameters InitializeSaveDialogParameters(string fileType, string extension)
        {
            SaveFileDialogParameters parameters = new SaveFileDialogParameters();
            parameters.FilterEntries.Add(FilterEntry.Create(fileType, extension));
            parameters.InitialDirectory = Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder);
            parameters.Title = "Export Table Data to CSV";
            return parameters;
        }

        private MessageBoxParameters InitializeOverwriteMessageBoxParameters()
        {
            // The Yes/No/Cancel answer is handled in ImportTableData: Yes exports and then
            // imports, No imports, Cancel stops the import.
            return new MessageBoxParameters("Importing data will clear the current data from the table.\nWould you like to export the current data before importing new data?",
                "Save Current Table Data",
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Question);
        }
    }
}
