/*
 * Wraps another parameter collection and forwards every lookup, enumeration and the IsDirty flag
 * straight to it, adding nothing that could modify it. The constructor subscribes to the wrapped
 * collection's two events, and this wrapper re-raises them to its own subscribers. Dispose removes
 * those subscriptions but does not dispose the wrapped collection.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DortaTor.Csa.Evaluation.Interfaces;
    using DortaTor.Csa.Exceptions;

    /// <summary>
    /// Implementation of a read-only collection of device parameters (<see cref="IDeviceParameterCollection" />).
    /// </summary>
    /// <remarks>This class can be e.g. used to provide external access to internal device parameters collection which we don't want to be modified.</remarks>
    public sealed class ReadOnlyDeviceParameterCollection : IDeviceParameterCollection
    {
        private readonly IDeviceParameterCollection wrappedCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyDeviceParameterCollection"/> class.
        /// </summary>
        /// <param name="wrappedCollection">The wrapped collection.</param>
        public ReadOnlyDeviceParameterCollection(IDeviceParameterCollection wrappedCollection)
        {
            ExceptionHelpers.AssertParameterNotNull(wrappedCollection, nameof(wrappedCollection));

            this.wrappedCollection = wrappedCollection;
            // Until Dispose runs, the wrapped collection holds a reference to this wrapper through
            // these handlers.
            this.wrappedCollection.IsDirtyChanged += this.WrappedCollectionOnIsDirtyChanged;
            this.wrappedCollection.ParameterDataChanged += this.WrappedCollectionOnParameterDataChanged;
        }

        /// <inheritdoc/>
        public event EventHandler IsDirtyChanged;

        /// <inheritdoc />
        public event EventHandler<DeviceDataChangedEventArgs> ParameterDataChanged;

        /// <inheritdoc />
        public bool IsDirty
        {
            get
            {
                // The value is not cached; each read asks the wrapped collection, so it matches
                // the IsDirtyChanged events forwarded below.
                return this.wrappedCollection.IsDirty;
            }
        }

        /// <inheritdoc/>
        public IDeviceParameter this[string uniqueId]
        {
            get
            {
                return this.wrappedCollection[uniqueId];
            }
        }

        /// <inheritdoc/>
        public IDeviceParameter this[string uniqueId, bool ignoreCase]
        {
            get { return this.wrappedCollection[uniqueId, ignoreCase]; }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Only the handlers are detached; the wrapped collection remains usable through other
            // references.
            this.wrappedCollection.IsDirtyChanged -= this.WrappedCollectionOnIsDirtyChanged;
            this.wrappedCollection.ParameterDataChanged -= this.WrappedCollectionOnParameterDataChanged;
        }

        /// <inheritdoc/>
        public bool TryGetParameter(string uniqueId, out IDeviceParameter parameter)
        {
            return this.wrappedCollection.TryGetParameter(uniqueId, out parameter);
        }

        /// <inheritdoc/>
        public bool TryGetParameter(string uniqueId, bool ignoreCase, out IDeviceParameter parameter)
        {
            return this.wrappedCollection.TryGetParameter(uniqueId, ignoreCase, out parameter);
        }

        /// <inheritdoc/>
        public IEnumerator<IDeviceParameter> GetEnumerator()
        {
            return this.wrappedCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.wrappedCollection.GetEnumerator();
        }

        private void WrappedCollectionOnIsDirtyChanged(object sender, EventArgs eventArgs)
        {
            // A fresh EventArgs is raised with this wrapper as sender, whereas
            // ParameterDataChanged below keeps the original sender and arguments.
            new EventArgs().Raise(this, ref this.IsDirtyChanged);
        }

        private void WrappedCollectionOnParameterDataChanged(object sender, DeviceDataChangedEventArgs args)
        {
            args.Raise(sender, ref this.ParameterDataChanged);
        }
    }
}
