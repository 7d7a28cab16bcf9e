/*
 * Shows a grid of string cells loaded from CSV text, which comes either from a file picked in a
 * dialog or from the block's saved XML. Both paths go through UpdateTableData, which rebuilds the
 * one DataTable, publishes its default view for binding and rewrites TableData in a normalized CSV
 * form. TableData is the only value persisted, so the grid is rebuilt from it on load. Edits to
 * existing cells raise RowChanged, which regenerates TableData from the table so the saved text
 * keeps up with the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class UnboundTableBlock : Block
    {
        #region Declarations
        private readonly IFileDialogService fileDialogService;
        /// <summary>
        /// Created once and reused: every load clears its rows and columns rather than replacing
        /// the instance, so the RowChanged handler wired in the constructor stays attached.
        /// </summary>
        private readonly DataTable table;
        private string csvFilepath;
        /// <summary>
        /// CSV text with a header line followed by one line per row; it is what serialization
        /// stores.
        /// </summary>
        private string tableData;
        private bool enableDesignTimeEdit;
        private DataView columnCollection;
        #endregion

        #region Constructors / Initialization
        public UnboundTableBlock(IFileDialogService fileDialogService)
        {
            fileDialogService.AssertNotNull(nameof(fileDialogService));
            this.fileDialogService = fileDialogService;

            this.AllowRuntimeEditing = true;
            this.DisplayName = "Unbound Table Block";

            tableData = String.Empty;
            enableDesignTimeEdit = false;
            table = new DataTable("TableCollection");
            // Attached before any rows exist; rows added while loading raise the Add action, which
            // the handler ignores.
            table.RowChanged += TableRowChanged;

            // The command can always execute; cancelling the dialog or choosing an empty path
            // leaves the table unchanged.
            OpenCsvCommand = new Command(o => true,o => OpenCsv());
        }

        internal UnboundTableBlock()
        {
        }
        #endregion

        #region Block Implementation

        public override string BlockCategory => "Collection Blocks";

        /// <summary>
        /// Gets the default height of the block.
        /// </summary>
        public override double DefaultHeight => (double)Application.Current.FindResource("wideBlockHeight");

        /// <summary>
        /// Gets the default width of the block.
        /// </summary>
        public override double DefaultWidth => (double)Application.Current.FindResource("wideBlockWidth");

        /// <summary>
        /// Gets the block description.
        /// </summary>
        public override string Description => "A block that adds a readonly table to the diagram.";

        public override Type PropertiesEditorType => typeof(UnboundTableBlockPropertiesEditor);
        /// <summary>
        /// Set to the table's default view after each successful parse; the property-changed
        /// notification lets bound grids pick up the rebuilt columns.
        /// </summary>
        public DataView ColumnCollection
        {
            get => columnCollection;
            set
            {
                columnCollection = value;
                OnPropertyChanged(nameof(this.ColumnCollection));
            }
        }
        /// <summary>
        /// Only records the last opened file; it is not written by SerializeBlockInformation.
        /// </summary>
        public string CsvFilepath
        {
            get => csvFilepath;
            set
            {
                csvFilepath = value;
                OnPropertyChanged(nameof(this.CsvFilepath));
            }
        }

        public string TableData
        {
            get => tableData;
            set
            {
                tableData = value;
                OnPropertyChanged(nameof(this.TableData));
            }
        }
        public ICommand OpenCsvCommand { get; }

        public bool EnableDesignTimeEdit
        {
            get => enableDesignTimeEdit;
            set
            {
                enableDesignTimeEdit = value;
                OnPropertyChanged(nameof(this.EnableDesignTimeEdit));
            }
        }
        #endregion
        #region Serialization

        /// <summary>
        /// Only TableData is written, so the grid and any cell edits survive a save only through
        /// the CSV text.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue(nameof(TableData), this.TableData);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The current TableData is passed as the fallback, so a missing attribute
                // re-parses whatever text the block already holds.
                this.TableData = info.AttributeValue(nameof(TableData), TableData);
                UpdateTableData(new StringReader(TableData));
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The first physical line becomes the columns, all of type string, and every later line
        /// becomes a row. Example: "A,B\n1,2" gives columns A and B and one row with A=1, B=2.
        /// Parsing, table contents and TableData are replaced together, and a parse failure is
        /// rethrown with a message naming the failing step.
        /// </summary>
        private void UpdateTableData(TextReader textReader)
        {
            StringBuilder sb = new StringBuilder("");
            // Stores the names the table actually assigned, so that each cell can be addressed by
            // position even when a header is blank and DataTable generates a default name.
            var headers = new System.Collections.Generic.List<string>();

            // Rows are cleared before columns so that old rows are never left against a new column
            // set.
            table.Rows.Clear();
            table.Columns.Clear();

            using (Microsoft.VisualBasic.FileIO.TextFieldParser reader = new Microsoft.VisualBasic.FileIO.TextFieldParser(textReader))
            {
                try
                {
                    reader.SetDelimiters(new string[] { "," });
                    reader.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                    string[] fields;

                    while (!reader.EndOfData)
                    {
                        // TextFieldParser reports the number of the next line to read, so 1 means
                        // the header line has not been consumed yet.
                        if (reader.LineNumber == 1)
                        {
                            fields = reader.ReadFields();

                            fields.ForEach(colHeader =>
                            {
                                // A repeated header name makes Add fail because DataTable column
                                // names must be unique.
                                var column = table.Columns.Add(colHeader, typeof(String));
                                headers.Add(column.ColumnName);
                            });

                            sb.AppendLine(TableBlockV2.JoinCsvFields(fields));
                        }
                        else
                        {
                            fields = reader.ReadFields();
                            var tableRow = table.NewRow();

                            // Each field's position selects the column name from headers. A row
                            // with fewer fields than headers leaves the remaining cells null, and
                            // a row with more fields has no column for its extra cells, so
                            // indexing fails.
                            fields.ForEach((i, cellData) => {
                                tableRow[headers[i]] = cellData;
                            });

                            table.Rows.Add(tableRow);
                            // Fields are re-joined with quotes where needed, so a cell that held a
                            // comma inside quotes stays one column when this text is parsed again.
                            sb.AppendLine(TableBlockV2.JoinCsvFields(fields));
                        }
                    }
                    // Assigned only after every line parsed, so a failed parse leaves the previous
                    // TableData text in place even though the table was already cleared.
                    ColumnCollection = table.DefaultView;
                    TableData = sb.ToString();
                }
                catch(IndexOutOfRangeException indexEx)
                {
                    throw new InvalidOperationException("Table could not be created, index out of range detected, ensure that the csv string format is correct!",indexEx);
                }
                catch(Microsoft.VisualBasic.FileIO.MalformedLineException lineEx)
                {
                    throw new InvalidOperationException("Table could not be created, error occured parsing the csv string!",lineEx);
                }
                catch(IOException ioEx)
                {
                    throw new IOException("Table could not be created, file IO error occurred!",ioEx);
                }
                catch(OutOfMemoryException memoryEx)
                {
                    throw new OutOfMemoryException("Table could not be created, out of memory exception occured reading table data stream!",memoryEx);
                }
            }
        }

        private MemoryStream GenerateStream(string tableData)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(this.TableData);
            writer.Flush();
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Only committed edits to an existing row regenerate the CSV; adds, deletes and the bulk
        /// load in UpdateTableData do not.
        /// </summary>
        private void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Change)
            {
                UpdateCsvString();
            }
        }

        /// <summary>
        /// Rebuilds TableData from the live table in column order; ItemArray returns values in that
        /// same order, so each line lines up with the header line.
        /// </summary>
        private void UpdateCsvString()
        {
            var sb = new StringBuilder();

            var columnNames = table.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            sb.AppendLine(TableBlockV2.JoinCsvFields(columnNames));

            foreach (DataRow row in table.Rows)
            {
                // Null cells become empty strings through ToString on DBNull; values are quoted
                // only where they need it.
                var fields = row.ItemArray.Select(field => field.ToString());
                sb.AppendLine(TableBlockV2.JoinCsvFields(fields));
            }
            TableData = sb.ToString();
        }

        private void OpenCsv()
        {
            // The stream opened below is disposed by the using block once parsing finishes or
            // throws.
            var fsp = new FileStreamProvider();
            var parameters = InitializeOpenDialogParameters("CSV","*.csv");

            if (fileDialogService.ShowOpenFileDialog(parameters))
            {
                var filepath = parameters.FilePath;
                if (!string.IsNullOrEmpty(filepath))
                {
                    // Recorded before reading, so it is set even if the file later fails to parse.
                    this.CsvFilepath = filepath;
                    using (Stream stream = fsp.CreateStream(filepath, FileStreamParameters.DefaultRead))
                    {
                        UpdateTableData(new StreamReader(stream));
                    }
                }
            }
        }

        private OpenFileDialogParameters InitializeOpenDialogParameters(string fileType, string extension)
        {
            var parameters = new OpenFileDialogParameters();
            parameters.FilterEntries.Add(FilterEntry.Create(fileType,extension));
            // Path.Combine with a single argument returns that argument unchanged.
            parameters.InitialDirectory = Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder);
            parameters.Title = "Import Table Data from CSV";

            return parameters;
        }

        #endregion
    }
}
