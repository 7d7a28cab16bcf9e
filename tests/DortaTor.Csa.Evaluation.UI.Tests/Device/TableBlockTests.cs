/*
 * Tests table blocks. A TableBlockV2 whose columns are bound to device parameters keeps its cells
 * when a column is added. It rebuilds its CSV TableData from the rows left after a removal, and
 * stays as it is when the import file dialog is cancelled. An UnboundTableBlock also loads CSV
 * whose header has an empty column name. CancellingUser serves as both the message box service and
 * the file dialog service, and declines every prompt.
 */
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests.Device
{
    public class TableBlockTests
    {
        [Fact]
        public void TableKeepsItsCellsAndItsDataFollowsTheRowsLeft()
        {
            var user = new CancellingUser();
            // The same double is passed as the message box service and as the file dialog service.
            var block = new TableBlockV2(user, user) { PropertyManager = new BlockPropertyManager() };
            block.AddColumnCommand.Execute(null);
            block.ColumnBlockProperties[0].BindToDeviceParameter = new VirtualParameter<decimal>("Gain", "gain", 1m);
            block.AddRowCommand.Execute(null);
            block.AddRowCommand.Execute(null);
            // ColumnCollection is indexed by row here: row 0 gets Gain 5, and row 1 is removed
            // below.
            block.ColumnCollection[0]["Gain"] = 5m;

            // A column added later leaves the cells of the others as they were.
            block.AddColumnCommand.Execute(null);
            block.ColumnBlockProperties[1].BindToDeviceParameter = new VirtualParameter<decimal>("Offset", "offset", 2m);
            Assert.Equal(5m, block.ColumnCollection[0]["Gain"]);

            // Removing row 1 leaves one row: the header Gain,Offset, then 5 from the edit and 2,
            // the Offset parameter's starting value.
            block.RemoveRowCommand.Execute(block.ColumnCollection[1]);
            Assert.Equal(new[] { "Gain,Offset", "5,2" }, Lines(block.TableData));

            // An import whose file dialog is cancelled leaves the table alone.
            block.ImportTableDataCommand.Execute(block.TableData);
            // The cancelled dialog imports nothing, so the single remaining row is still the only
            // one.
            Assert.Equal(1, block.ColumnCollection.Count);
        }

        [Fact]
        public void CsvWithAnEmptyColumnNameIsImported()
        {
            var saved = new UnboundTableBlock(new CancellingUser()).Serialize();
            // The header "Name,,Unit" has an empty second name; the CSV goes into the saved XML's
            // TableData attribute.
            saved.SetAttributeValue("TableData", "Name,,Unit\r\nVref,2.5,V\r\n");

            var block = new UnboundTableBlock(new CancellingUser());
            block.Deserialize(saved);

            // All three columns load, including the unnamed one, and row 0 column 1 holds the text
            // "2.5".
            Assert.Equal(3, block.ColumnCollection.Table.Columns.Count);
            Assert.Equal("2.5", block.ColumnCollection[0][1]);
        }

        /// <summary>
        /// Splits on CRLF or LF and drops empty entries, so a trailing line break adds no empty
        /// line.
        /// </summary>
        private static string[] Lines(string text) =>
            text.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// A user who answers "No" to the overwrite question and cancels every file dialog.
        /// </summary>
        private sealed class CancellingUser : IMessageBoxService, IFileDialogService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.No;

            public bool ShowOpenFileDialog(OpenFileDialogParameters parameters) => false;

            public bool ShowSaveFileDialog(SaveFileDialogParameters parameters) => false;

            public bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters) => false;
        }
    }
}
