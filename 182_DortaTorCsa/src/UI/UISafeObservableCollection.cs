namespace DortaTor.Csa.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    using DortaTor.Csa.Extensions;
    using DortaTor.Csa.Logging;

    /// <summary>UISafeObservableCollection is a synchronized observable collection.</summary>
    public class UISafeObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Gets the lock object.
        /// </summary>
        protected object LockObject { get; } = new object();

        /// <summary>Initializes a new instance of the <see cref="UISafeObservableCollection{T}" /> class.</summary>
        public UISafeObservableCollection()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UISafeObservableCollection{T}" /> class.</summary>
        /// <param name="collection">The collection to initialize.</param>
        public UISafeObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UISafeObservableCollection{T}" /> class.</summary>
        /// <param name="collection">The collection to initialize.</param>
        public UISafeObservableCollection(Collection<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// The event raised when the collection is changed.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>The get current items.</summary>
        /// <returns>An IEnumerable&lt;T&gt;.</returns>
        public IEnumerable<T> GetCurrentItems()
        {
            return this.AsLocked(this.LockObject);
        }

        /// <summary>The clear items.</summary>
        protected override void ClearItems()
        {
            lock (this.LockObject)
            {
                // Each mutator holds LockObject while the base method changes the list and calls
                // OnCollectionChanged. Handlers raised synchronously therefore run with the lock
                // held.
                base.ClearItems();
            }
        }

        /// <summary>The insert item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        protected override void InsertItem(int index, T item)
        {
            lock (this.LockObject)
            {
                base.InsertItem(index, item);
            }
        }

        /// <summary>The move item.</summary>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="newIndex">The new index.</param>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (this.LockObject)
            {
                base.MoveItem(oldIndex, newIndex);
            }
        }

        /// <summary>The remove item.</summary>
        /// <param name="index">The index.</param>
        protected override void RemoveItem(int index)
        {
            lock (this.LockObject)
            {
                base.RemoveItem(index);
            }
        }

        /// <summary>The set item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        protected override void SetItem(int index, T item)
        {
            lock (this.LockObject)
            {
                base.SetItem(index, item);
            }
        }

        /// <summary>The on collection changed.</summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (this.BlockReentrancy())
            {
                // This is the overriding CollectionChanged declared in this class, not the base
                // event. Only subscribers added through this class are raised here.
                var eh = this.CollectionChanged;
                if (eh != null)
                {
                    // With no Application, as outside a WPF process, the handler runs directly on
                    // the calling thread.
                    var dispatcher = Utilities.DispatcherUtility.ApplicationDispatcher;
                    try
                    {
                        // A posted notification runs later, after this method returns and the lock
                        // is released, so the collection may have changed again by then.
                        // PropertyChanged for Count and the indexer is still raised by the base
                        // class on the modifying thread.
                        if (dispatcher != null && !dispatcher.Thread.Equals(Thread.CurrentThread))
                        {
                            // Use an asynchronous dispatcher invocation here.  Changes to a data collection have the unfortunate side effect of
                            // leaving the UI thread in a state where it may refetch the data to update  item selection properties even while the
                            // modification is in progress (which may be resulting from a data fetch).
                            dispatcher.BeginInvoke(DispatcherPriority.DataBind, eh, this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                        }
                        else
                        {
                            eh(this, e);
                        }
                    }
                    catch (System.NotSupportedException x)
                    {
                        // WPF collection views throw NotSupportedException when their source
                        // changes from a thread other than their dispatcher. This catch covers
                        // only the synchronous path; the event is logged and not retried.
                        TraceLogger.WriteLine(string.Format("Error raising CollectionChanged event:\r\n {0}", x));
                    }
                }
            }
        }

    }
}
