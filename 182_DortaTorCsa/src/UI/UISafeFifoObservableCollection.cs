namespace DortaTor.Csa.UI
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>UISafeFifoObservableCollection is a first-in-first-out-synchronized observable collection.</summary>
    public class UISafeFifoObservableCollection<T> : UISafeObservableCollection<T>
    {
        /// <summary>The capacity.</summary>
        private int capacity = -1;

        /// <summary>Initializes a new instance of the <see cref="UISafeFifoObservableCollection{T}" /> class.</summary>
        public UISafeFifoObservableCollection()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UISafeFifoObservableCollection{T}" /> class.</summary>
        /// <param name="collection">The collection to initialize.</param>
        public UISafeFifoObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UISafeFifoObservableCollection{T}" /> class.</summary>
        /// <param name="collection">The collection to initialize.</param>
        public UISafeFifoObservableCollection(Collection<T> collection) : base(collection)
        {
        }

        /// <summary>Gets or sets the capacity.</summary>
        /// <remarks>It starts removing oldest items once it reaches the capacity size.</remarks>
        public int Capacity
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.capacity;
                }
            }

            set
            {
                lock (this.LockObject)
                {
                    // Setting the same value does nothing. A smaller value trims at once: five
                    // items with capacity set to 3 lose the two oldest.
                    if (this.capacity != value)
                    {
                        this.capacity = value;
                        this.CheckCapacity();
                    }
                }
            }
        }

        /// <summary>
        /// The add item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        public new void Add(T item)
        {
            lock (this.LockObject)
            {
                // Add hides the base method with new. Calls made through a base-type reference
                // skip this lock, but InsertItem takes the same lock anyway, and the lock is
                // reentrant.
                base.Add(item);
            }
        }

        /// <summary>Inserts an item at the specified index.</summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        protected override void InsertItem(int index, T item)
        {
            lock (this.LockObject)
            {
                // The insert and the trim that follows run under one hold of the lock. Callers
                // that lock LockObject therefore never see more items than the capacity.
                using (this.BlockReentrancy())
                {
                    base.InsertItem(index, item);
                    this.CheckCapacity();
                }
            }
        }

        /// <summary>Checks the capacity of collection.</summary>
        private void CheckCapacity()
        {
            // Any negative capacity, including the initial -1, means unbounded.
            if (this.capacity < 0)
            {
                return;
            }

            // Always removes index 0 as the oldest item, wherever the new item went. An insert at
            // index 0 that exceeds capacity removes that new item. Capacity 0 empties the
            // collection.
            while (this.Count > 0 && this.Count > this.capacity)
            {
                this.RemoveAt(0);
            }
        }
    }
}
