/*
 * Ties IDataSet to the file-import base class: the constructor only passes the settings on, the
 * source-filter list holds one empty string, and each count, clear, pull and load override throws
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;


namespace DortaTor.Csa.Evaluation.Data.Importers
{
    /// <summary>
    /// Future - for reading DataSets from files. Not yet implemented.
    /// </summary>
    public class DataSetImporter : FileImporterBase<IDataSet>
    {
        #region Constructor
        /// <summary>
        /// Creates a new <see cref="DataSetImporter"/> object.
        /// </summary>
        public DataSetImporter(IFileImporterSettings settings) : base(settings)
        { }
        #endregion


        #region IDataSource<T> Implementation
        /// <summary>
        /// Enumerable.Repeat with a count of one yields exactly one empty string, so callers
        /// enumerating filters see one entry, not none.
        /// </summary>
        public override IEnumerable<string> SourceFilters => Enumerable.Repeat(string.Empty, 1);


        public override long GetContinuousDataItemCount(string sourceFilter) => throw new NotImplementedException();


        public override long GetTotalDataItemCount(string sourceFilter) => throw new NotImplementedException();


        protected override void DoClearData() => throw new NotImplementedException();


        protected override IDataSet DoPullData(int count, string filter) => throw new NotImplementedException();
        #endregion


        #region FileImporterBase<T> Implementation
        /// <summary>
        /// Run by the base Load while it holds LockObject and inside ThrowOnError.
        /// </summary>
        protected override void DoLoad() => throw new NotImplementedException();
        #endregion
    }
}
