/*
 * Builds a table of analysis results for the series loaded in a ComparisonManager, with one row
 * per series source and one column per result parameter name, and exposes it to the view through
 * ColumnCollection. Each rebuild runs in a fixed order: ClearTable empties everything,
 * GetAllResults fills resultsDictionary from the manager's graph data, and only if that produced
 * entries do CreateColumns and UpdateRows fill the table. The table is rebuilt at construction and
 * on every DataChanged event from the manager. ExportTableDataCommand writes a grid's contents as
 * CSV to a path picked in a save dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows.Input;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class ComparisonResultsViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        private readonly ComparisonManager comparisonManager;
        private readonly IFileDialogService fileDialogService;
        /// <summary>
        /// Analysis series types read for each source; an "AveragingFFT" entry produces its own
        /// row, keyed by the source path plus "_AVG".
        /// </summary>
        private readonly IEnumerable<string> resultType;
        private DataView columnCollection;
        private DataTable table;

        /// <summary>
        /// Wraps the single type in a one-element collection and delegates to the main constructor.
        /// </summary>
        public ComparisonResultsViewModel(ComparisonManager comparisonManager, IFileDialogService fileDialogService, string resultType)
            : this(comparisonManager, fileDialogService, new Collection<string> { resultType })
        {
        }

        public ComparisonResultsViewModel(ComparisonManager comparisonManager, IFileDialogService fileDialogService,
            IEnumerable<string> resultType)
        {
            this.resultType = resultType;
            this.comparisonManager = comparisonManager;
            this.fileDialogService = fileDialogService;

            table = new DataTable();

            ExportTableDataCommand = new Command(o => true, ExportTableData);

            // Keeps the table in step with the manager's data; Dispose removes this handler again.
            this.comparisonManager.DataChanged += OnDataChanged;

            // Fills the table right away so the view has results before the first DataChanged
            // event.
            UpdateResults();
        }

        /// <summary>
        ///     Gets or sets the data column collection.
        /// </summary>
        public DataView ColumnCollection
        {
            get => columnCollection;
            set
            {
                if (columnCollection != value)
                {
                    columnCollection = value;
                    OnPropertyChanged(nameof(ColumnCollection));
                }
            }
        }

        public ICommand ExportTableDataCommand { get; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            comparisonManager.DataChanged -= OnDataChanged;
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            UpdateResults();
        }

        private void UpdateResults()
        {
            ClearTable();

            GetAllResults();

            // With no results the table keeps the cleared, empty state.
            if (resultsDictionary.Any())
            {
                CreateColumns();
                UpdateRows();
                ColumnCollection = table.DefaultView;
            }

            // Raised unconditionally because ColumnCollection is always set to the same
            // table.DefaultView object, so the setter's equality check would not notify after the
            // first rebuild.
            OnPropertyChanged(nameof(ColumnCollection));
        }

        private void CreateColumns()
        {
            //Set name of first column
            var col = new DataColumn("Series Name");
            table.Columns.Add(col);


            // Columns come from the first result collection with the most parameters. For example,
            // with counts 3, 5 and 5, the first collection of 5 supplies the names. A name found
            // only in another collection gets no column.
            int maxParameters = resultsDictionary.Values.Max(x => x.Count());
            foreach (var variable in resultsDictionary.Values.FirstOrDefault(v => v.Count() == maxParameters))
            {
                var tempColumn = new DataColumn(variable.Name);
                columnLookup.Add(variable.Name, tempColumn);
                table.Columns.Add(tempColumn);
            }
        }

        private void UpdateRows()
        {
            foreach (var key in resultsDictionary.Keys)
            {
                // The key comes from the dictionary's own Keys, so this lookup always finds it.
                resultsDictionary.TryGetValue(key, out var resultCollection);
                var newRow = table.NewRow();
                table.Rows.Add(newRow);
                // Column 0 is the "Series Name" column added first in CreateColumns.
                newRow[0] = key;

                foreach (var result in resultCollection)
                {
                    // Results whose name has no column are skipped, so that row leaves the cell
                    // empty.
                    if (columnLookup.TryGetValue(result.Name, out var tempColumn))
                        newRow[table.Columns.IndexOf(tempColumn)] = result.ParameterDisplayValue;
                }
            }
        }

        /// <summary>
        /// Picks the generic ResultParameterViewModel&lt;T&gt; that matches the parameter's runtime
        /// DataType. The cast assumes the parameter implements IDeviceParameter&lt;T&gt; for that
        /// same type. Any type not listed falls back to the non-generic view model.
        /// </summary>
        private ResultParameterViewModel GetParameterViewModel(IDeviceParameter parameter)
        {
            Type dataType = parameter.DataType;

            if (dataType == typeof(string))
                return new ResultParameterViewModel<string>((IDeviceParameter<string>)parameter);
            if (dataType == typeof(bool))
                return new ResultParameterViewModel<bool>((IDeviceParameter<bool>)parameter);
            if (dataType == typeof(byte))
                return new ResultParameterViewModel<byte>((IDeviceParameter<byte>)parameter);
            if (dataType == typeof(int))
                return new ResultParameterViewModel<int>((IDeviceParameter<int>)parameter);
            if (dataType == typeof(short))
                return new ResultParameterViewModel<short>((IDeviceParameter<short>)parameter);
            if (dataType == typeof(long))
                return new ResultParameterViewModel<long>((IDeviceParameter<long>)parameter);
            if (dataType == typeof(double))
                return new ResultParameterViewModel<double>((IDeviceParameter<double>)parameter);
            if (dataType == typeof(decimal))
                return new ResultParameterViewModel<decimal>((IDeviceParameter<decimal>)parameter);
            if (dataType == typeof(float))
                return new ResultParameterViewModel<float>((IDeviceParameter<float>)parameter);
            if (dataType == typeof(sbyte))
                return new ResultParameterViewModel<sbyte>((IDeviceParameter<sbyte>)parameter);
            if (dataType == typeof(ushort))
                return new ResultParameterViewModel<ushort>((IDeviceParameter<ushort>)parameter);
            if (dataType == typeof(uint))
                return new ResultParameterViewModel<uint>((IDeviceParameter<uint>)parameter);
            if (dataType == typeof(ulong))
                return new ResultParameterViewModel<ulong>((IDeviceParameter<ulong>)parameter);
            if (dataType == typeof(BigInteger))
                return new ResultParameterViewModel<BigInteger>((IDeviceParameter<BigInteger>)parameter);

            return new ResultParameterViewModel(parameter);
        }

        /// <summary>
        /// The command parameter is expected to be the grid. Anything that is not a RadGridView
        /// does nothing, and an existing file at the chosen path is overwritten.
        /// </summary>
        private void ExportTableData(object radGrid)
        {
            GridViewDataControl gridViewDataControl = radGrid as RadGridView;
            if (gridViewDataControl != null)
            {
                // filepath stays null when the save dialog returns false, and then nothing is
                // written.
                CreateFilePath("CSV", "*.csv", out string filepath);
                if (filepath != null)
                    File.WriteAllText(filepath, gridViewDataControl.ToCsv());
            }
        }

        private void CreateFilePath(string fileType, string extension, out string filepath)
        {
            filepath = null;
            SaveFileDialogParameters saveFileDialogParameters = InitializeSaveDialogParameters(fileType, extension);

            if (fileDialogService.ShowSaveFileDialog(saveFileDialogParameters))
                filepath = saveFileDialogParameters.FilePath;
        }

        private SaveFileDialogParameters InitializeSaveDialogParameters(string fileType, string extension)
        {
            var saveFileDialogParameters = new SaveFileDialogParameters();

            saveFileDialogParameters.FilterEntries.Add(FilterEntry.Create(fileType, extension));
            saveFileDialogParameters.InitialDirectory =
                Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder);
            saveFileDialogParameters.Title = "Export Table Data to CSV";

            return saveFileDialogParameters;
        }

        private void GetAllResults()
        {
            // Every "RawSamples" series; each one's key is the SourcePath of its first DataHistory
            // entry.
            var allResultSamples = comparisonManager.GraphDataSet.GetAllSeries<ISampleData>("RawSamples");

            // Drops dictionary entries whose key matches no current series source path.
            resultsDictionary.Keys.ForEach(k =>
            {
                if (!allResultSamples.Any(s => (s.DataHistory.FirstOrDefault()?.SourcePath.EqualsOrdinal(k, true)).Value))
                {
                    resultsDictionary.Remove(k);
                }
            });

            allResultSamples.ForEach(rs =>
            {
                foreach (string type in resultType)
                {
                    string key = rs.DataHistory.FirstOrDefault()?.SourcePath;
                    // Only this result type is skipped when its row for the source already exists;
                    // the remaining result types for the same source are still read.
                    if ((!type.EqualsOrdinal("AveragingFFT") && resultsDictionary.ContainsKey(key)) ||
                        (type.EqualsOrdinal("AveragingFFT") && resultsDictionary.ContainsKey(key + "_AVG")))
                        continue;
                    var resultCollection = new Collection<ResultParameterViewModel>();
                    var resultSeries =
                        comparisonManager.GraphDataSet.GetSeries<AnalyzerBase>(key, type);
                    IDeviceParameterCollection resultList = resultSeries?.GetAnalysisResults();
                    if (resultList != null)
                    {
                        foreach (var item in resultList)
                        {
                            var resultViewModel = GetParameterViewModel(item);
                            resultCollection.Add(resultViewModel);
                        }

                        // An entry is added only when the series exists and returns results. For
                        // example, source "a.csv" with types "FFT" and "AveragingFFT" yields keys
                        // "a.csv" and "a.csv_AVG".
                        resultsDictionary.Add(type.EqualsOrdinal("AveragingFFT") ? key + "_AVG" : key, resultCollection);
                    }
                }
            });
        }

        private void ClearTable()
        {
            // Columns, rows, the column lookup and the results are all cleared together.
            // columnLookup holds the DataColumn objects of the old table, so leaving it filled
            // would break the name-to-column match in the next rebuild.
            table.Columns.Clear();
            table.Rows.Clear();
            columnLookup.Clear();
            resultsDictionary.Clear();
        }

        /// <summary>
        /// Keyed by series source path, with the "_AVG" suffix for averaged FFT results; each value
        /// holds one view model per result parameter.
        /// </summary>
        private readonly StringKeyDictionary<Collection<ResultParameterViewModel>> resultsDictionary =
            new StringKeyDictionary<Collection<ResultParameterViewModel>>();

        private StringKeyDictionary<DataColumn> columnLookup = new StringKeyDictionary<DataColumn>();
    }
}
