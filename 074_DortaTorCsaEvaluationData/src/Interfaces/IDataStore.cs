using System;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// Keeps one active data set plus a history of data sets, with an event for changes to each.
    /// </summary>
    public interface IDataStore
    {
        event EventHandler<DataChangeEventArgs> ActiveDataChanged;

        event EventHandler<DataChangeEventArgs> HistoryChanged;

        /// <summary>
        /// Settable directly; assignment is expected to raise ActiveDataChanged.
        /// </summary>
        DataSet ActiveData { get; set; }

        /// <summary>
        /// History is read-only here; it is changed through Add, Replace, Remove and ClearHistory.
        /// </summary>
        System.Collections.Generic.IEnumerable<DataSet> History { get; }

        void ClearHistory();

        /// <summary>
        /// Adds a data set to the storage.
        /// </summary>
        /// <param name="historyItem">The <see cref="DataSet"/> to add to the storage.</param>
        void Add(DataSet historyItem);

        /// <summary>
        /// Adds a data set to the storage, with optional replaement of the existing.
        /// </summary>
        /// <param name="historyItem">The <see cref="DataSet"/> to add.</param>
        /// <param name="replace">Indicates whether to forcefully replace the <see cref="ActiveData"/> object.</param>
        [Obsolete("Use Replace instead")]
        void Add(DataSet historyItem, bool replace);

        /// <summary>
        /// Replaces the exsting <see cref="DataSet"/> with the updated copy provided.
        /// </summary>
        void Replace(DataSet oldItem, DataSet updated);


        /// <summary>
        /// Removes a <see cref="DataSet"/> from the current history set.
        /// </summary>
        void Remove(DataSet historyItem);
    }

}
