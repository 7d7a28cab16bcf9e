/*
 * Exports register contents to a CSV file, one line per register, or one line per page for paged
 * registers. GetRegistersMapsForExport picks every register map or the one named by
 * RegisterMapName. DoInvokeForResult formats each map's registers in ascending address order,
 * stores the lines in result, and has WriteRegisterContentToFile write them. With no CsvPath,
 * CreateDefaultRegisterDump builds a default path from the context name. Toolbar runs ask for the
 * path in a save dialog and report through a message box; scripted runs put their report in
 * consoleMessage for GetResult. csvPath is cleared at the end of every invoke, so the next run
 * works out its path again.
 */
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Remoting;

namespace DortaTor.Csa.Evaluation.Control
{
    using DortaTor.Csa.Dialogs;

    /// <summary>
    /// ExportRegistersTransaction is a scriptable <see cref="Transaction"/> that can export register content to a CSV file.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ExportRegisters",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Export register contents to a CSV file in the following format: {ADDRESS, DATA, REGMAP} or {ADDRESS, DATA, REGMAP, PAGEGROUP, PAGEINDEX} for paged registers.")]
    public class ExportRegistersTransaction : MemoryMapTransactionResultBase<IEnumerable<string>>, ISerializableResultTransaction
    {
        #region Fields
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Only the two-argument constructor sets this; toolbar runs call ShowSaveFileDialog on it,
        /// so they need that constructor.
        /// </summary>
        private IFileDialogService fileDialogService;
        private SaveFileDialogParameters saveFileDialogParameters;
        /// <summary>
        /// Holds the lines from the latest invoke; WriteRegisterContentToFile joins and writes
        /// them.
        /// </summary>
        private IEnumerable<string> result;
        /// <summary>
        /// Stays empty until a non-toolbar invoke sets it; GetResult returns it.
        /// </summary>
        private string consoleMessage;
        private string registerMapName;
        private string csvPath;
        /// <summary>
        /// Chooses between the save dialog and message box (true) and the console message (false).
        /// </summary>
        private bool isToolbarTransaction;
        /// <summary>
        /// Set when the user cancels the save dialog, which skips the success or error prompt for
        /// that run.
        /// </summary>
        private bool exportCancelled;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportRegistersTransaction"/> class.
        /// </summary>
        /// <param name="messageBoxService">IMessageBoxService service for recieving pop-up.</param>
        public ExportRegistersTransaction(IMessageBoxService messageBoxService)
        {
            // OverwritePrompt leaves name clashes in toolbar runs to the dialog;
            // CreateDefaultRegisterDump fills FilePath as the suggested name.
            this.saveFileDialogParameters = new SaveFileDialogParameters
            {
                Title = "Save Memory Map",
                DefaultExtension = ".csv",
                OverwritePrompt = true
            };
            this.saveFileDialogParameters.FilterEntries.Add(FilterEntries.Csv);
            this.consoleMessage = string.Empty;
            // "All" is the value GetRegistersMapsForExport matches, ignoring case, to export every
            // map.
            this.registerMapName = "All";
            this.csvPath = string.Empty;
            messageBoxService.AssertNotNull(nameof(messageBoxService));
            this.messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Initializes a new instanece of the <see cref="ExportRegistersTransaction"/> class.
        /// </summary>
        /// <param name="messageBoxService">IMessageBoxService for recieving popups.</param>
        /// <param name="fileDialogService">IFileDialogService for recieving popups.</param>
        public ExportRegistersTransaction(IMessageBoxService messageBoxService, IFileDialogService fileDialogService) : this(messageBoxService)
        {
            fileDialogService.AssertNotNull(nameof(fileDialogService));
            this.fileDialogService = fileDialogService;
        }
        #endregion

        #region Public properties - scriptable
        /// <summary>
        /// Gets or sets the name of the register map to export.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 1,
            ScriptBase16 = false,
            DefaultValue = "All",
            HelpText = "The ID of the register map to export register content from, this will default to returning content from all registers.")]
        public string RegisterMapName
        {
            get
            {
                lock (LockObject)
                {
                    return this.registerMapName;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.registerMapName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the path of the CSV to export or the value of the console message.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 2,
            ScriptBase16 = false,
            DefaultValue = "",
            HelpText = "The path to the CSV to be used to store register contents.")]
        public string CsvPath
        {
            get
            {
                lock (LockObject)
                {
                    return this.csvPath;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.csvPath = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value for enumerating whether user has exported from file or Console.
        /// </summary>
        [TransactionProperties(IsScriptable = false, HelpText = "The executed from toolbar indicator.")]
        public bool IsToolbarTransaction
        {
            get => this.isToolbarTransaction;
            set => this.isToolbarTransaction = value;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the result IResponseItem representation of this transaction for remoting.
        /// </summary>
        /// <returns>The result of this transaction.</returns>
        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                // Wraps the latest console message; it is empty before any scripted invoke or
                // after only toolbar runs.
                return new SingleValueResultItem(
                this.consoleMessage);
            }
        }
        #endregion

        #region DoInvokeForResult
        /// <summary>
        /// Returns the content of the register file.
        /// </summary>
        /// <returns>List of formmated strings for register content.</returns>
        protected override IEnumerable<string> DoInvokeForResult()
        {
            List<string> regDetails = new List<string>();

            // Null only when MemoryMap or its RegisterMaps is null; a name that matches no map
            // gives an empty sequence, so the export goes on and writes an empty file.
            IEnumerable<IRegisterMap> regMaps = this.GetRegistersMapsForExport();

            if (regMaps == null)
            {
                throw new InvalidOperationException("No registers found for export! Register maps being parsed: " + RegisterMapName);
            }

            // Maps keep their source order, and registers within each map are sorted by address; a
            // map whose Registers is null adds nothing because of the ?. operator.
            regMaps.ForEach(
                    regMap =>
                        regMap.Registers?.OrderBy(reg => reg.Address).ForEach(
                        (reg) =>
                        {
                            // A paged register becomes one line per page, with page group and page
                            // index added as two more columns.
                            if (reg is IPagedRegister pagedReg)
                            {
                                GetPagedRegisterDetails(regMap, pagedReg, GetFormatterWidthForHexString(regMap.AddressWidth)).ForEach(info => regDetails.Add(info));
                            }
                            else
                            {
                                string regInfo = GetRegisterDetails(regMap, reg, GetFormatterWidthForHexString(regMap.AddressWidth));
                                regDetails.Add(regInfo);
                            }
                        }));

            this.result = regDetails;

            this.WriteRegisterContentToFile();

            // Toolbar runs prompt unless cancelled, so a cancelled toolbar export shows nothing;
            // scripted runs record a console message instead.
            if (this.isToolbarTransaction && !exportCancelled)
            {
                DisplayUserPrompt(this.HasException);
            }
            else if (!this.isToolbarTransaction)
            {
                WriteConsoleMessage(this.HasException);
            }

            // Clearing the path makes the next invoke build a fresh default path or ask again; the
            // console message already holds the path used.
            this.csvPath = string.Empty;
            return this.result;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Turns a bit width into a count of hex digits by rounding width/4 up: 10 bits gives
        /// ceil(2.5) = 3, 32 bits gives 8, and a width of 0 falls back to 4.
        /// </summary>
        private static int GetFormatterWidthForHexString(int width)
        {
            return width == 0 ? 4 : (int)Math.Ceiling((double)Convert.ChangeType(width, typeof(double)) / 4);
        }

        private static string GetRegisterDetails(IRegisterMap regMap, IRegister reg, int addressWidth)
        {
            // The data width comes from the register's own width, while the address width passed
            // in comes from the map's AddressWidth.
            int formatterWidth = GetFormatterWidthForHexString(reg.Width);

            string regAddress = "0x" + reg.Address.GetHexString(addressWidth);

            string regData = "0x" + reg.Data.GetHexString(formatterWidth);

            // Three columns, ADDRESS,DATA,REGMAP; for a 16-bit map and an 8-bit register,
            // GetHexString gets 4 digits for the address and 2 for the data.
            return regAddress + "," + regData + "," + regMap.Name;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Legacy code")]
        private static IEnumerable<string> GetPagedRegisterDetails(IRegisterMap regMap, IPagedRegister reg, int addressWidth)
        {
            List<string> resultCollection = new List<string>();

            string regAddress = "0x" + reg.Address.GetHexString(addressWidth);

            // One line is produced for each page index from 0 to PageCount-1; a PageCount of zero
            // yields no lines for this register.
            int pageCount = reg.PageGroup.PageCount;

            string pageName = reg.PageGroup.PageGroupName;

            for (int i = 0; i < pageCount; i++)
            {
                int formatterWidth = GetFormatterWidthForHexString(reg.Width);
                // Each page is read at the Device data level through GetData, while non-paged
                // registers use reg.Data.
                string value = "0x" + reg.GetData(i, Devices.Parameters.DeviceDataLevel.Device).GetHexString(formatterWidth);
                // Five columns: address, page value, map name, page group name, page index.
                string regInfo = $"{regAddress},{value},{regMap.Name},{pageName},{i}";
                resultCollection.Add(regInfo);
            }

            return resultCollection;
        }

        private void WriteRegisterContentToFile()
        {
            var fileStreamProvider = new FileStreamProvider();
            // Reset on every invoke so a cancel from an earlier run does not carry over.
            exportCancelled = false;

            // In toolbar runs the default path only seeds the dialog's suggested file name; the
            // dialog's choice replaces it.
            if(string.IsNullOrWhiteSpace(this.csvPath))
            {
                this.CreateDefaultRegisterDump();
            }

            if (isToolbarTransaction)
            {
                // A false return counts as a cancel: nothing is written, and DoInvokeForResult
                // still returns the formatted lines.
                if (!this.fileDialogService.ShowSaveFileDialog(this.saveFileDialogParameters))
                {
                    exportCancelled = true;
                    TraceLogger.WriteLine("File Export Cancelled by user.");
                    return;
                }

                this.CsvPath = this.saveFileDialogParameters.FilePath;
            }

            using (Stream stream = fileStreamProvider.CreateStream(this.csvPath, FileStreamParameters.DefaultWrite))
            {
                // Lines are separated by Environment.NewLine, with no newline after the last line.
                string dataToWrite = string.Join(Environment.NewLine, this.result);

                using (StreamWriter streamWriter = new StreamWriter(stream))
                {
                    streamWriter.Write(dataToWrite);
                }
            }
        }

        private void CreateDefaultRegisterDump()
        {
            // The context's name is both the subfolder under the default export folder and the
            // file name prefix.
            string deviceName = this.Context.Name;
            string writePath = Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder, deviceName);
            FileSystem.EnsureDirectoryExists(writePath, ExceptionAction.LogAndContinue);

            // An empty map name falls back to "All", so device "Dev1" gives "Dev1_All.csv" and map
            // "Core" gives "Dev1_Core.csv".
            string csvFileName = string.IsNullOrEmpty(RegisterMapName) ?
                                                    (deviceName + "_" + "All") :
                                                    (deviceName + "_" + RegisterMapName);

            this.CsvPath = Path.Combine(writePath, csvFileName + ".csv");

            // Toolbar runs only suggest a bare file name; scripted runs keep asking the namer for
            // new names until the combined path points to no existing file.
            if (this.isToolbarTransaction)
            {
                this.saveFileDialogParameters.FilePath = csvFileName + ".csv";
            }
            else
            {
                UniqueNamer namer = new UniqueNamer();
                while (File.Exists(this.CsvPath))
                {
                    string uniqueName = namer.CheckAndRename(csvFileName);
                    CsvPath = Path.Combine(writePath, uniqueName + ".csv");
                }
            }
        }

        /// <summary>
        /// Returns every map for "All" in any letter case; otherwise it keeps maps whose name
        /// matches RegisterMapName ignoring case.
        /// </summary>
        private IEnumerable<IRegisterMap> GetRegistersMapsForExport()
        {
            // If we only want a specific register map.
            if (!RegisterMapName.EqualsOrdinal("All", true))
            {
                return MemoryMap?.RegisterMaps?.Where((registerMap) =>
                            registerMap.Name.EqualsOrdinal(RegisterMapName, true));
            }

            return MemoryMap?.RegisterMaps;
        }

        private void DisplayUserPrompt(bool exportHasException)
        {
            // The error box has only an OK button, so it cannot return Yes and never opens the
            // folder; the success box asks Yes or No.
            MessageBoxParameters parameters = exportHasException ?
               new MessageBoxParameters("Error exporting registers to file!", "File IO Error Encountered", MessageBoxButton.Ok, MessageBoxImage.Warning) :
               new MessageBoxParameters("Export Successful! Would you like to view the files in Explorer?", "Export Register Content", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (this.messageBoxService.ShowMessageBox(parameters) == MessageBoxResult.Yes)
            {
                // Opens the folder that holds the exported file through the shell.
                System.Diagnostics.Process.Start(Path.GetDirectoryName(this.csvPath));
            }
        }

        private void WriteConsoleMessage(bool exportHasException)
        {
            // Scripted runs report either the error text or the full path written.
            this.consoleMessage = exportHasException ? "Error exporting registers to file!" :
                                                    ("File Exported to: " + this.csvPath);
        }
        #endregion
    }
}
