namespace DortaTor.Csa
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.UI;

    /// <summary>
    /// Defines a <see cref="System.Collections.ObjectModel.ObservableCollection{T}"/> that is sorted by T on insert.
    /// </summary>
    /// <typeparam name="T">The type of item to sort and store</typeparam>
    public class SortedObservableCollection<T> : UISafeObservableCollection<T>
    {
        /// <summary>
        /// A comparison operator.
        /// </summary>
        private readonly Comparison<T> comparer;

        /// <summary>
        /// Used when items are inserted to lock against concurrent adds and sorts.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="SortedObservableCollection{T}"/> class.
        /// </summary>
        /// <param name="comparer">A comparison operator for T.</param>
        public SortedObservableCollection(Comparison<T> comparer)
        {
            // Every insert, move and set calls the comparer, so a null one is rejected before any
            // item is added.
            comparer.AssertNotNull(nameof(comparer));
            this.comparer = comparer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortedObservableCollection{T}"/> class.
        /// </summary>
        /// <param name="list">A list of items to initialize the collection with.</param>
        /// <param name="comparer">A comparison operator for T.</param>
        public SortedObservableCollection(List<T> list, Comparison<T> comparer)
            : this(comparer)
        {
            list.AssertNotNull(nameof(list));
            // Items go through Add one at a time, so the initial list is sorted by InsertItem and
            // need not be sorted in advance.
            list.ForEach(this.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortedObservableCollection{T}"/> class.
        /// </summary>
        /// <param name="collection">A collection of items to initialize the collection with.</param>
        /// <param name="comparer">A comparison operator for T.</param>
        public SortedObservableCollection(IEnumerable<T> collection, Comparison<T> comparer)
            : this(comparer)
        {
            collection.AssertNotNull(nameof(collection));
            collection.ForEach(this.Add);
        }

        /// <summary>
        /// <see cref="IList{T}.Add"/>
        /// </summary>
        /// <param name="item">The item to add.</param>
        public new void Add(T item)
        {
            // Add appends at Count, which sends InsertItem down its sorted-placement branch.
            lock (this.lockObj)
            {
                base.Add(item);
            }
        }

        /// <summary>
        /// Inserts a base item at the specified index.
        /// </summary>
        /// <param name="index">The insertion index.</param>
        /// <param name="item">The item to insert.</param>
        protected override void InsertItem(int index, T item)
        {
            lock (this.lockObj)
            {
                var insertIndex = index;
                using (this.BlockReentrancy())
                {
                    // An append index is turned into a sorted insert; any lower index must already
                    // keep the order or it throws.
                    if (index >= this.Items.Count)
                    {
                        // This skips items smaller than the new one, then items equal to it, so
                        // the new item lands after its equals and equal items stay in insertion
                        // order. For example, 3 into [1,3,3,5] goes to index 3, before 5.
                        var sorted = this.Items.SkipWhile(i => this.comparer(i, item) < 0)
                        .SkipWhile(
                            i =>
                            {
                                return this.comparer(i, item) == 0;
                            });
                        var count = sorted.Count();
                        // If nothing larger remains, the item is appended. IndexOf finds the first
                        // equal element, so duplicate values in the list can pick an earlier slot.
                        insertIndex = count != 0 ? this.Items.IndexOf(sorted.First()) : index;
                    }
                    else
                    {
                        // if we are replacing a previously inserted item to the right, or the previous item to the left
                        // the item violates sorting rules
                        if (this.comparer(item, this.Items[index]) > 0)
                        {
                            throw new ArgumentOutOfRangeException($"Inserting item at index {index} violates the sort criteria");
                        }

                        if (index > 0 && this.comparer(item, this.Items[index - 1]) < 0)
                        {
                            throw new ArgumentOutOfRangeException($"Inserting item at index {index} violates the sort criteria");
                        }
                    }
                }

                base.InsertItem(insertIndex, item);
            }
        }

        /// <summary>
        /// Moves an item at a specified index.
        /// </summary>
        /// <param name="oldIndex">The index to move from.</param>
        /// <param name="newIndex">The index to move to.</param>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (this.lockObj)
            {
                using (this.BlockReentrancy())
                {
                    // if we are moving an item to the left or right of a previous or next item
                    // the item violates sorting rules
                    if (newIndex > oldIndex
                        ? this.comparer(this.Items[oldIndex], this.Items[newIndex]) < 0
                        : this.comparer(this.Items[oldIndex], this.Items[newIndex]) > 0)
                    {
                        throw new ArgumentOutOfRangeException($"Moving item from index {oldIndex} to {newIndex} violates the sort criteria");
                    }

                    if (newIndex > oldIndex
                        ? newIndex < this.Items.Count - 1 && this.comparer(this.Items[oldIndex], this.Items[newIndex + 1]) > 0
                        : newIndex > 0 && this.comparer(this.Items[oldIndex], this.Items[newIndex - 1]) < 0)
                    {
                        throw new ArgumentOutOfRangeException($"Moving item from index {oldIndex} to {newIndex} violates the sort criteria");
                    }
                }

                // The base move runs outside the BlockReentrancy scope but still inside the lock.
                base.MoveItem(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Replaces a base item at the specified index.
        /// </summary>
        /// <param name="index">The index to replace.</param>
        /// <param name="item">The item to replace with.</param>
        protected override void SetItem(int index, T item)
        {
            lock (this.lockObj)
            {
                using (this.BlockReentrancy())
                {
                    // if we are replacing a previously inserted item to the right, or the previous item to the left
                    // the item violates sorting rules
                    if (index > 0 && this.comparer(item, this.Items[index - 1]) < 0)
                    {
                        throw new ArgumentOutOfRangeException($"Inserting item at index {index} violates the sort criteria");
                    }

                    // Both neighbours are checked, and the last index has no right neighbour to
                    // compare with.
                    if (index < this.Items.Count - 1 && this.comparer(item, this.Items[index + 1]) > 0)
                    {
                        throw new ArgumentOutOfRangeException($"Inserting item at index {index} violates the sort criteria");
                    }
                }

                base.SetItem(index, item);
            }
        }
    }
}
