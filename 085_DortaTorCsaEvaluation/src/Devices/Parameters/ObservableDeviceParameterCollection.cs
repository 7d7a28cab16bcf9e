namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    using System;
    using System.Collections.Specialized;
    using System.Threading;

    /// <summary>
    /// Provides an observable device parameter collection.
    /// </summary>
    public class ObservableDeviceParameterCollection : DeviceParameterCollection, INotifyCollectionChanged
    {
        /// <summary>
        /// Event raised when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Adds a parameter to the collection.
        /// </summary>
        /// <param name="parameter">the parameter to add</param>
        protected override IDeviceParameter DoAdd(IDeviceParameter parameter)
        {
            // The check runs before the base change, so a rejected call leaves the collection
            // unchanged.
            this.CheckForReentrancy();

            var result = base.DoAdd(parameter);
            // The event reports the item returned by the base, not the argument passed in.
            this.OnCollectionChanged(NotifyCollectionChangedAction.Add, result);
            return result;
        }

        /// <summary>
        /// Removed the parameter with the given uniqueId if any
        /// </summary>
        /// <param name="uniqueId">the uniqueId of the parameter</param>
        /// <returns>the parameter that was removed, -else- null if none found</returns>
        protected override IDeviceParameter DoRemove(string uniqueId)
        {
            this.CheckForReentrancy();

            var result = base.DoRemove(uniqueId);
            // Remove is raised only when a parameter was actually removed; a missing id raises
            // nothing.
            if (result != null)
            {
                this.OnCollectionChanged(NotifyCollectionChangedAction.Remove, result);
            }

            return result;
        }

        /// <summary>
        /// Removes all the parameters in the collection.
        /// </summary>
        protected override void DoClear()
        {
            this.CheckForReentrancy();
            base.DoClear();
            // Clear raises a single Reset with no item, rather than one Remove per parameter.
            this.OnCollectionChanged(NotifyCollectionChangedAction.Reset, null);
        }

        /// <summary>
        /// Raises the <see cref="CollectionChanged"/> event.
        /// No event object will be generated if the changed item is null.
        /// </summary>
        /// <param name="action">the action performed</param>
        /// <param name="changedItem">the changed item, if any</param>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, IDeviceParameter changedItem)
        {
            if (this.CollectionChanged != null)
            {
                var eventArgs = new NotifyCollectionChangedEventArgs(action, changedItem);

                // The counter stays above zero while handlers run. Interlocked keeps it correct
                // across threads and nested raises.
                Interlocked.Increment(ref this.reentrancyMonitor);
                try
                {
                    this.CollectionChanged(this, eventArgs);
                }
                finally
                {
                    Interlocked.Decrement(ref this.reentrancyMonitor);
                }
            }
        }

        /// <summary>
        /// Checks for reentrancy while in a CollectionChanged event.
        /// </summary>
        private void CheckForReentrancy()
        {
            // A change made from inside a handler is allowed when there is only one subscriber.
            // With two or more, the others would be notified in an inconsistent order, so the
            // change throws.
            if (this.reentrancyMonitor != 0 && this.CollectionChanged != null && this.CollectionChanged.GetInvocationList().Length > 1)
            {
                throw new InvalidOperationException("Reentrancy is not allowed");
            }
        }

        /// <summary>
        /// A nonzero value means a CollectionChanged notification is in progress.
        /// </summary>
        private int reentrancyMonitor;
    }
}
