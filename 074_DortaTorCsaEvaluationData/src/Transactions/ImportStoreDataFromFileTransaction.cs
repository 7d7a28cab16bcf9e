/*
 * Declares the scriptable transaction "ImportStoreDataFromFile" with its context, factory and
 * script properties: import path, file format, data set name, series type id and file filter. The
 * constructor gives the filter and path empty defaults and the format "csv". DataSetName and
 * SeriesTypeId stay null until a script or caller sets them.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ImportStoreDataFromFile",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Import a dataset from a csv or binary file using associated metadata.")]
    public class ImportStoreDataFromFileTransaction : Transaction<string[]>, IContextAware
    {
        /// <summary>
        /// Checked for null in the constructor, so the stored factory is never null.
        /// </summary>
        private FileFormatterFactory formatterFactory;

        public ImportStoreDataFromFileTransaction(FileFormatterFactory factory)
        {
            factory.AssertNotNull("factory");

            formatterFactory = factory;
            FileFilter = string.Empty;
            ImportPath = string.Empty;
            FileFormat = "csv";
        }

        /// <summary>
        /// Supplied through IContextAware and not validated here.
        /// </summary>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// No DefaultValue is declared in the attribute, but the constructor already sets it to
        /// empty.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 0,
            HelpText = "The file path to import data from.")]
        public string ImportPath { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 1,
            HelpText = "The file format to use, 'csv', 'bin' or 'bin.gz'")]
        public string FileFormat { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 2,
            HelpText = "The name of the data set to export.")]
        public string DataSetName { get; set; }

        /// <summary>
        /// The help text lists "all" alongside specific type ids such as "rawsamples" or "fft".
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 3,
            HelpText = "The type ID of the series, e.g. 'all', 'rawsamples', 'fft', etc.")]
        public string SeriesTypeId { get; set; }

        /// <summary>
        /// Either an exact file name or a wildcard pattern.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 4,
            HelpText = "The exact file name or a wildcard filter such as '*.csv'")]
        public string FileFilter { get; set; }

        protected override string[] DoInvokeForResult()
        {
            throw new NotImplementedException("Import DataSet from file not implemented");
        }
    }
}
