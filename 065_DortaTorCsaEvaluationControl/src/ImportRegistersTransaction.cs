/*
 * Imports register values from a CSV file into the device that is the transaction's context, with
 * one register write per row. DoInvoke asks for a file through the dialog service when no path is
 * set, turns off parameter bindings, and hands the file to ParseFile. ParseFile reads rows with a
 * comma-delimited TextFieldParser and passes each one to UpdateData. UpdateData parses the
 * address, data and optional page index, then runs a SetRegisterTransaction for the row. Row and
 * file failures are logged and only set hasException. At the end a toolbar run shows a message
 * box, while a scripted run leaves a status string for GetResult.
 */
using System;
using System.Diagnostics;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using Microsoft.VisualBasic.FileIO;
using SysNum = System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    [Transaction(IsScriptable = true, ScriptedName = "ImportRegisters",
         UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true,
         HelpText = "Import register contents from a CSV file in the following format: {ADDRESS, DATA, REGMAP} or {ADDRESS, DATA, REGMAP, PAGEGROUP, PAGEINDEX} for paged registers.")
     ]
    public class ImportRegistersTransaction : MemoryMapTransactionBase, ISerializableResultTransaction
    {
        private readonly IMessageBoxService messageBoxService;
        private IFileDialogService fileDialogService;
        /// <summary>
        /// Set by any failed row or by a parse failure. It is cleared at the start of each run, and
        /// decides which message is shown or returned at the end of the run.
        /// </summary>
        private bool hasException;
        /// <summary>
        /// Chooses between message-box reporting for toolbar runs and the result string used by
        /// scripts. It also stops ParseFile from writing its failure text into the result.
        /// </summary>
        private bool isToolbarTransaction;
        /// <summary>
        /// Empty means the user is asked for a file. A path picked in the dialog is kept here, so
        /// later runs of the same instance reuse it without asking.
        /// </summary>
        private string csvPath = string.Empty;
        /// <summary>
        /// Text returned by GetResult. Only scripted runs fill it, either with the parse-failure
        /// message from ParseFile or with a success or exceptions summary.
        /// </summary>
        private string result = string.Empty;

        public ImportRegistersTransaction(IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
            : base()
        {
            messageBoxService.AssertNotNull(nameof(messageBoxService));
            fileDialogService.AssertNotNull(nameof(fileDialogService));

            this.messageBoxService = messageBoxService;
            this.fileDialogService = fileDialogService;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, DefaultValue = "", HelpText = "The path to the CSV containing the memory map to be imported.")]
        public string CsvPath
        {
            get { lock (LockObject) { return this.csvPath; } }
            set { lock (LockObject) { this.csvPath = value; } }
        }

        [TransactionProperties(IsScriptable = false, HelpText = "The executed from toolbar indicator.")]
        public bool IsToolbarTransaction
        {
            get { return this.isToolbarTransaction; }
            set { this.isToolbarTransaction = value; }
        }

        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                return new SingleValueResultItem(this.result);
            }
        }

        protected override void DoInvoke()
        {
            // Without a device context nothing happens: no dialog, no bindings change and no
            // timing log.
            IDevice device = this.Context as IDevice;

            if (device != null)
            {
                var timer = new Stopwatch();

                var dpm = this.Context as IDeviceParameterManagement;

                try
                {
                    if (dpm != null)
                    {
                        // Bindings stay off for the whole import, so register writes are not
                        // followed row by row by binding updates. The finally block turns them
                        // back on and refreshes them once at the end, even after an exception or a
                        // cancelled dialog.
                        dpm.BindingsManager.DisableBindings();
                    }

                    if (string.IsNullOrEmpty(this.csvPath))
                    {
                        this.csvPath = OpenCsvFile();

                        if (string.IsNullOrEmpty(this.csvPath))
                        {
                            // A cancelled dialog ends the run here. The finally block still runs
                            // and logs an import time of 0 because the timer was never started.
                            return;
                        }
                    }

                    timer.Start();

                    // These are reset only after a path is known, so a cancelled run leaves the
                    // previous run's flag and result untouched.
                    this.hasException = false;
                    this.result = string.Empty;

                    ParseFile(this.csvPath);

                    MessageBoxParameters messageParams;

                    if (this.isToolbarTransaction)
                    {
                        if (this.hasException)
                        {
                            device.AddErrorMessage("Memory map imported with errors. See AppTrace for additional details.", "", ValidationMessageCode.None);
                        }

                        messageParams = this.hasException
                            ? new MessageBoxParameters("File Imported with exceptions", "File Imported", MessageBoxButton.Ok, MessageBoxImage.Warning)
                            : new MessageBoxParameters("File Successfully Imported", "File Imported", MessageBoxButton.Ok, MessageBoxImage.Information);

                        this.messageBoxService.ShowMessageBox(messageParams);
                        return;
                    }

                    var duringScriptMessage = this.hasException ? "File imported with exceptions." : "File successfully imported.";

                    // Keeps the message set by ParseFile. When the file could not be read, result
                    // already holds the parse-failure text and is not replaced by the generic
                    // exceptions message.
                    if (string.IsNullOrEmpty(this.result))
                    {
                        this.result = duringScriptMessage;
                    }
                }
                finally
                {
                    if (dpm != null)
                    {
                        dpm.BindingsManager.EnableBindings();
                    }

                    if(dpm != null)
                    {
                        dpm.BindingsManager.RefreshBindings();
                    }

                    timer.Stop();

                    TraceLogger.WriteLine(String.Format("import time: {0}", timer.ElapsedMilliseconds));
                }
            }
        }

        private void ParseFile(string filepath)
        {
            try
            {
                // Any exception from opening or reading the file ends the loop. Rows already
                // handed to UpdateData stay applied and the remaining rows are skipped. UpdateData
                // catches its own failures, so only reader errors reach the catch below.
                using (TextFieldParser MyReader = new TextFieldParser(filepath))
                {
                    MyReader.TextFieldType = FieldType.Delimited;
                    MyReader.SetDelimiters(",");
                    while (!MyReader.EndOfData)
                    {
                        string[] currentRow = MyReader.ReadFields();
                        UpdateData(currentRow);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!this.isToolbarTransaction)
                {
                    this.result = "Unable to parse file at " + this.csvPath;
                }

                TraceLogger.WriteLine("Error Parseing file: " + ex.Message);
                this.hasException = true;
            }
        }

        private string OpenCsvFile()
        {
            OpenFileDialogParameters csvDialogParams = InitializeOpenDialogParameters("CSV", "*.csv");
            // Returns the empty string when the dialog is dismissed, which DoInvoke treats as a
            // cancel.
            return this.fileDialogService.ShowOpenFileDialog(csvDialogParams) ? csvDialogParams.FilePath : string.Empty;
        }

        private OpenFileDialogParameters InitializeOpenDialogParameters(String fileType, String extension)
        {
            var diagParams = new OpenFileDialogParameters();
            diagParams.FilterEntries.Add(FilterEntry.Create(fileType, new String[] { extension }));

            diagParams.InitialDirectory = System.IO.Path.Combine(new string[] { ApplicationDataPathSettings.DefaultExportDataFolder });
            diagParams.Title = "Import Table Data from CSV";
            return diagParams;
        }

        private void UpdateData(String[] fields)
        {
            try
            {
                int address = 0;
                // Column 0 is read as the address, column 1 as the data, and column 4 as the page
                // index when present and non-empty. For a row "16,255,MAP,GRP,2" the write targets
                // address 16 with page index 2; a four-column row sets no page index.
                if (!fields[0].TryParseNumber(ref address))
                {
                    TraceLogger.WriteLine("Couldn't update register " + fields[0] + " during import with data " + fields[1] + "! Error Parsing Address.");
                    this.hasException = true;
                    return;
                }

                SysNum.BigInteger data = 0;
                if (!fields[1].TryParseNumber(ref data))
                {
                    TraceLogger.WriteLine("Couldn't update register " + fields[0] + " during import with data " + fields[1] + "! Error Parsing Data.");
                    this.hasException = true;
                    return;
                }

                // Each row gets its own SetRegisterTransaction bound to this transaction's memory
                // map, so registers are written one at a time in file order.
                var setRegisterTransaction = TransactionManager.TransactionBroker.Create<SetRegisterTransaction>();
                setRegisterTransaction.MemoryMap = this.MemoryMap;

                if (fields.Length > 4 && !string.IsNullOrEmpty(fields[4]))
                {
                    int pageIndex = 0;

                    if (!fields[4].TryParseNumber(ref pageIndex))
                    {
                        TraceLogger.WriteLine("Couldn't update register " + fields[0] + " during import with data " + fields[1] + "! Error Parsing Page Index.");
                        this.hasException = true;
                        return;
                    }

                    setRegisterTransaction.PageIndex = pageIndex;
                }

                setRegisterTransaction.Address = address;
                setRegisterTransaction.Data = data;

                TransactionManager.ExecuteTransaction(setRegisterTransaction);
                // A failure raised here or surfaced by TryThrow is caught below, logged with the
                // row's first two fields and recorded in hasException. The import then continues
                // with the next row.
                setRegisterTransaction.TryThrow();
            }
            catch (Exception ex)
            {
                // The length checks let a row with fewer than two fields still be logged, since an
                // index error in the try block also lands here.
                TraceLogger.WriteLine(String.Format("Couldn't update register {0} during import with data {1}! Exited with exception: {2}", fields.Length > 0 ? fields[0] : string.Empty, fields.Length > 1 ? fields[1] : string.Empty, ex));
                this.hasException = true;
            }
        }
    }
}
