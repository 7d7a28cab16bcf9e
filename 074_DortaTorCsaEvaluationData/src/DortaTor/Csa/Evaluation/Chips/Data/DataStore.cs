using DortaTor.Csa.Evaluation.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// This class is very much like a stack. It tracks the data that has been requested, providing an
    /// IDataSource interface for general consumption of the most recent data.
    /// </summary>
    public class DataStore : IDataStore, IDisposable
    {
        #region IDataStore

        /// <summary>
        /// Raised whenever ActiveData takes a new reference, including when it becomes null after
        /// the history is cleared or emptied.
        /// </summary>
        public event EventHandler<DataChangeEventArgs> ActiveDataChanged;
        public event EventHandler<DataChangeEventArgs> HistoryChanged;

        /// <summary>
        /// This is the one that should be used unless there is a strong motivation to dig down into history.
        /// Since our model is 'on-demand data', this is generally the data of interest to the user (it has been
        /// requested by the user, and hasn't been pushed off the stack yet).
        /// </summary>
        public DataSet ActiveData
        {
            get { return this.activeData; }
            set
            {
                // Compares references, so setting the same data set again raises no event.
                if (this.activeData != value)
                {
                    this.activeData = value;
                    this.OnActiveDataChanged();
                }
            }
        }

        /// <summary>
        /// This is the container of all the data that has been requested. The index will not change for existing data.
        /// </summary>
        public IEnumerable<DataSet> History
        {
            // A read-only wrapper over the live list, so callers can't add or remove items but
            // will see later changes to it.
            get { return this.history.AsReadOnly(); }
        }

        /// <summary>
        /// Constant to define max size of history records. <code>history</code> cannot contain more than
        /// <code>MaxHistorySize</code> items.
        /// </summary>
        public static readonly int MaxHistorySize = 20;

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose the resources of this object
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the history of data - also sets the active data to <code>null</code>.
        /// </summary>
        public void ClearHistory()
        {
            // Names are released together with the items so later data sets can reuse them instead
            // of getting renamed.
            this.dataSetNames.Clear();
            this.history.Clear();
            this.ActiveData = null;
            new DataChangeEventArgs().Raise(this, ref this.HistoryChanged);
        }

        /// <summary>
        /// Add a new data item to the history
        /// </summary>
        /// <param name="historyItem">New item to add. This method is a no-op if this
        /// item is already in the history</param>
        public void Add(DataSet historyItem)
        {
            Add(historyItem, false);
        }

        /// <summary>
        /// Add a new data item to the history
        /// </summary>
        /// <param name="historyItem">New item to add. This method is a no-op if this
        /// item is already in the history</param>
        /// <param name="replace">If <code>true</code> then the newest data within the history is replaced 
        /// with <code>historyItem</code>.</param>
        public void Add(DataSet historyItem, bool replace)
        {
            historyItem.AssertNotNull("historyItem");
            // Duplicates are detected by List.Contains, so the same instance is never stored twice
            // and a repeated Add raises no event.
            if (history.Contains(historyItem))
            {
                return;
            }

            // Index 0 always holds the newest item, because new items are inserted at the front.
            if (replace && history.Count > 0)
            {
                // New data set will, conceptually, replace the existing data set. If this DataSet
                // is being replaced then the new DataSet should inherit the name of the DataSet being 
                // replaced.
                historyItem.Name = this.history[0].Name;
                // The replaced item's name stays registered in the namer, because the new item
                // takes that name over rather than getting a fresh one.
                this.history[0] = historyItem;
            }
            else
            {
                // Trims the oldest items from the end before inserting, so after the insert the
                // count is at most MaxHistorySize, for example 20 items become 19 and then 20
                // again.
                while (this.history.Count >= MaxHistorySize)
                {
                    this.DoRemoveItem(this.history.Count - 1);
                }

                // Make sure we're not repeating names
                historyItem.Name = this.dataSetNames.CheckAndRename(historyItem.Name);
                this.history.Insert(0, historyItem);
            }

            // The active data moves to the new item, the most recent data.
            this.ActiveData = historyItem;

            new DataChangeEventArgs().Raise(this, ref this.HistoryChanged);
        }

        /// <summary>
        /// Replace an existing data item in the store, the new one will have the same name as the one being 
        /// replaced.
        /// </summary>
        /// <param name="oldItem">Data set to remove from the store.</param>
        /// <param name="updated">Data set to add to the store.</param>
        public void Replace(DataSet oldItem, DataSet updated)
        {
            oldItem.AssertNotNull("oldItem");
            updated.AssertNotNull("updated");
            // IndexOf uses equality, so the old item must be the stored data set, not one that
            // only looks the same.
            int index = this.history.IndexOf(oldItem);
            if (index < 0)
            {
                throw new InvalidOperationException("{0} is not in the IDataStore".FormatCurrent(oldItem.Name));
            }
            else
            {
                // The old name is released before renaming, so an updated item with the same name
                // keeps it unchanged.
                dataSetNames.RemoveName(oldItem.Name);
                updated.Name = dataSetNames.CheckAndRename(updated.Name);
                this.history[index] = updated;
                if (this.ActiveData == oldItem)
                {
                    this.ActiveData = updated;
                }
                new DataChangeEventArgs().Raise(this, ref this.HistoryChanged);
            }
        }

        /// <summary>
        /// Remove an item from the history
        /// </summary>
        /// <param name="historyItem">Item to be removed, if it is in the history at all.</param>
        public void Remove(DataSet historyItem)
        {
            historyItem.AssertNotNull("historyItem");
            var index = this.history.IndexOf(historyItem);
            if (index >= 0)
            {
                // After removal, the newest remaining item becomes active if the active one is
                // gone; an empty history makes ActiveData null.
                this.DoRemoveItem(index);
                if (!this.history.Contains(this.ActiveData))
                {
                    this.ActiveData = this.history.FirstOrDefault();
                }

                new DataChangeEventArgs().Raise(this, ref this.HistoryChanged);
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing"><code>true</code> if the Dispose method was called</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.history != null)
                {
                    this.history.Clear();
                }

                // After Dispose the history is null, so any further Add, Remove or History call
                // throws.
                this.history = null;
                this.activeData = null;
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Remove an item from the history, given the index
        /// </summary>
        /// <param name="index">The index of the item to be removed</param>
        private void DoRemoveItem(int index)
        {
            var item = this.history[index];
            // Removing by index keeps the namer in step with the list; every path that drops an
            // item goes through here or ClearHistory.
            this.history.RemoveAt(index);
            this.dataSetNames.RemoveName(item.Name);
        }

        /// <summary>
        /// Raises the <see cref="ActiveDataChanged"/> event.
        /// </summary>
        private void OnActiveDataChanged()
        {
            new DataChangeEventArgs().Raise(this, ref this.ActiveDataChanged);
        }

        #endregion

        #region Fields

        /// <summary>
        /// A list of names in use for the items in the data store - this keeps us from returning
        /// two items with the same name.
        /// </summary>
        readonly UniqueNamer dataSetNames = new UniqueNamer();

        /// <summary>
        /// Container for all of the requested data - a limited size
        /// </summary>
        private List<DataSet> history = new List<DataSet>(MaxHistorySize + 1);

        /// <summary>
        /// The data that the user is currently interested in is the active data (which is actually of
        /// the type DataSet).
        /// </summary>
        private DataSet activeData = null;

        #endregion
    }
}
