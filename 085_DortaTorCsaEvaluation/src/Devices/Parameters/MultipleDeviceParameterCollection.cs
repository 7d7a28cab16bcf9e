/*
 * Presents several parameter collections as one. Lookups ask each inner collection in turn and
 * stop at the first hit. Enumeration chains their parameters in the order the collections were
 * given. Events from every inner collection are re-raised from this one. The constructor
 * subscribes to each inner collection and Dispose removes those subscriptions. The combined
 * IsDirty flag is stored locally and changes only in response to the inner collections'
 * IsDirtyChanged events.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Evaluation.Interfaces;

    /// <summary>
    /// Implementation of a collection of device parameters (<see cref="IDeviceParameterCollection" />).
    /// </summary>
    public class MultipleDeviceParameterCollection : IDeviceParameterCollection
    {
        private readonly List<IDeviceParameterCollection> lookups = new List<IDeviceParameterCollection>();
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleDeviceParameterCollection"/> class.
        /// </summary>
        /// <param name="collection">Parameters collections.</param>
        public MultipleDeviceParameterCollection(params IDeviceParameterCollection[] collection)
        {
            if (collection != null)
            {
                // Distinct stops a collection passed twice from being subscribed or listed twice.
                // Nulls are skipped, and a null array leaves the list empty, so every lookup fails
                // and enumeration yields nothing.
                collection.Distinct().Where(c => c != null).ToList().ForEach(this.lookups.Add);
                this.lookups.ForEach(c => { c.IsDirtyChanged += this.CollectionOnIsDirtyChanged; });
                this.lookups.ForEach(c => { c.ParameterDataChanged += this.CollectionOnParameterDataChanged; });
            }
        }

        /// <inheritdoc/>
        public event EventHandler IsDirtyChanged;

        /// <inheritdoc />
        public event EventHandler<DeviceDataChangedEventArgs> ParameterDataChanged;

        /// <inheritdoc />
        public bool IsDirty { get; private set; }

        private IEnumerable<IDeviceParameter> Values
        {
            get
            {
                // The sequence is built again on each enumeration, so it reflects the inner
                // collections' current contents.
                return this.lookups.SelectMany(lookup => lookup);
            }
        }

        /// <inheritdoc/>
        public IDeviceParameter this[string uniqueId]
        {
            get
            {
                return this[uniqueId, false];
            }
        }

        /// <inheritdoc/>
        public IDeviceParameter this[string uniqueId, bool ignoreCase]
        {
            get
            {
                IDeviceParameter parameter;
                if (!this.TryGetParameter(uniqueId, ignoreCase, out parameter))
                {
                    throw new KeyNotFoundException("Parameter with Unique ID: " + uniqueId + " was not found!");
                }

                return parameter;
            }
        }

        /// <inheritdoc/>
        public bool TryGetParameter(string uniqueId, out IDeviceParameter parameter)
        {
            return this.TryGetParameter(uniqueId, false, out parameter);
        }

        /// <inheritdoc/>
        public bool TryGetParameter(string uniqueId, bool ignoreCase, out IDeviceParameter parameter)
        {
            IDeviceParameter tempParameter = null;
            // Any stops at the first collection that reports a hit, so when IDs repeat, the
            // collection given earliest to the constructor wins. The lambda captures
            // tempParameter, which holds whatever the last queried collection set.
            var found = this.lookups.Any(collection => collection.TryGetParameter(uniqueId, ignoreCase, out tempParameter));
            parameter = tempParameter;
            return found;
        }

        /// <inheritdoc/>
        public IEnumerator<IDeviceParameter> GetEnumerator()
        {
            return this.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Values.GetEnumerator();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                // Only the event subscriptions are removed; the inner collections themselves are
                // not disposed here.
                this.lookups.ForEach(c => { c.IsDirtyChanged -= this.CollectionOnIsDirtyChanged; });
                this.lookups.ForEach(c => { c.ParameterDataChanged -= this.CollectionOnParameterDataChanged; });
            }
        }

        private void CollectionOnIsDirtyChanged(object sender, EventArgs eventArgs)
        {
            var collection = sender as IDeviceParameterCollection;
            // IsDirtyChanged is raised only on a real transition. The first dirty inner collection
            // makes this one dirty. It becomes clean only when no inner collection is dirty. For
            // example, with A and B dirty, A turning clean leaves this dirty; B turning clean then
            // clears it and raises the event.
            if (collection != null && collection.IsDirty && !this.IsDirty)
            {
                this.IsDirty = true;
                new EventArgs().Raise(this, ref this.IsDirtyChanged);
            }
            else if (collection != null && !collection.IsDirty && this.IsDirty)
            {
                if (!this.lookups.Any(x => x.IsDirty))
                {
                    this.IsDirty = false;
                    new EventArgs().Raise(this, ref this.IsDirtyChanged);
                }
            }
        }

        private void CollectionOnParameterDataChanged(object sender, DeviceDataChangedEventArgs args)
        {
            // Handlers receive the original sender, not this aggregate.
            args.Raise(sender, ref this.ParameterDataChanged);
        }
    }
}
