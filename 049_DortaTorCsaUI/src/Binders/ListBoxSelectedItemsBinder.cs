/*
 * Keeps a ListBox's SelectedItems and an IList of the same items in step in both directions. The
 * constructor copies the list into the selection, then hooks both events. Selection changes go
 * straight into the list, while list notifications are queued onto the ListBox's dispatcher. A
 * shared lock and a ManualResetEvent used as a busy flag stop each update from echoing back
 * through the other side's event.
 */
namespace DortaTor.Csa.UI.Binders
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public class ListBoxSelectedItemsBinder : IDisposable
    {
        /// <summary>
        /// Set while one side is being updated; a handler that finds it set returns at once.
        /// </summary>
        private readonly ManualResetEvent applyingChanges = new ManualResetEvent(false);
        private readonly object lockObj = new object();
        private ListBox listBox;
        private IList list;
        private INotifyCollectionChanged collection;

        public ListBoxSelectedItemsBinder(ListBox listBox, IList list)
        {
            listBox.AssertNotNull(nameof(listBox));
            list.AssertNotNull(nameof(list));

            listBox.SelectedItems.Clear();

            // The selection is filled before SelectionChanged is hooked, so these first adds are
            // not written back into the list.
            Enumerate(list).ForEach(x => listBox.SelectedItems.Add(x));

            this.listBox = listBox;
            this.list = list;

            this.listBox.SelectionChanged += this.ListBoxOnSelectionChanged;

            // This is null when the list raises no change notifications; then changes only flow
            // from the selection into the list.
            this.collection = this.list as INotifyCollectionChanged;
            this.collection.RunIfNotNull(c => c.CollectionChanged += this.CollectionOnCollectionChanged);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, 
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // prevent finalizer since Dispose has already release all resources
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of managed resources...
                this.listBox.RunIfNotNull(x => x.SelectionChanged -= this.ListBoxOnSelectionChanged);

                this.collection.RunIfNotNull(x => x.CollectionChanged -= this.CollectionOnCollectionChanged);

                this.applyingChanges.Dispose();

                this.list = null;
                this.listBox = null;
                this.collection = null;
            }
        }

        /// <summary>
        /// Yields nothing for a null list, so event args without NewItems or OldItems add or remove
        /// nothing.
        /// </summary>
        private static IEnumerable<object> Enumerate(IList items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    yield return item;
                }
            }
        }

        private void CollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Queued at DataBind priority, so SelectedItems is only touched on the ListBox's
            // thread even when the list changed on another thread.
            this.listBox.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => this.ApplyCollectionToItems(args)));
        }

        private void ApplyCollectionToItems(NotifyCollectionChangedEventArgs args)
        {
            lock (this.lockObj)
            {
                if (this.applyingChanges.WaitOne(1))
                {
                    return;
                }

                this.applyingChanges.Set();

                // C# locks are reentrant, so if changing SelectedItems raises SelectionChanged on
                // this thread, that handler gets past the lock, sees the flag set and returns.
                IList items = this.listBox.SelectedItems;

                Enumerate(args.NewItems).Where(i => !items.Contains(i)).ForEach(i => items.Add(i));

                Enumerate(args.OldItems).Where(i => items.Contains(i)).ForEach(i => items.Remove(i));

                this.applyingChanges.Reset();
            }
        }

        private void ListBoxOnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            lock (this.lockObj)
            {
                if (this.applyingChanges.WaitOne(1))
                {
                    return;
                }

                this.applyingChanges.Set();

                // Adding to the list raises CollectionChanged, whose handler only queues work;
                // that queued pass runs after the flag is reset, and the Contains filters turn its
                // adds and removes into no-ops.
                Enumerate(args.AddedItems).Where(i => !this.list.Contains(i)).ForEach(i => this.list.Add(i));

                Enumerate(args.RemovedItems).Where(i => this.list.Contains(i)).ForEach(i => this.list.Remove(i));

                this.applyingChanges.Reset();
            }
        }
    }
}
