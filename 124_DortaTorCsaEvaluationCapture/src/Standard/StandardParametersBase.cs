using System;
using System.Collections;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// Standard system parameters base class.
    /// </summary>
    public abstract class StandardParametersBase : IDeviceParameterCollection, IDirtyStateProvider, IDisposable
    {
        /// <summary>
        /// Parameter collection.
        /// </summary>
        private readonly DeviceParameterCollection parameters = new DeviceParameterCollection();
        /// <summary>
        /// Flag to indicate an Is Dirty event.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Disposed flag.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Creates a new <see cref="StandardParametersBase"/>.
        /// </summary>
        protected StandardParametersBase()
        {
            // Both subscriptions are made once, at construction, so every parameter later added
            // through Create reports its dirty state and data changes up through this object.
            this.parameters.IsDirtyChanged += this.ParametersOnIsDirtyChanged;
            // Data changes from the inner collection are re-raised with the original sender, so
            // listeners see which parameter changed rather than this wrapper.
            this.parameters.ParameterDataChanged += this.ParametersOnParameterDataChanged;
        }

        /// <summary>
        /// The property is dirty has changed event.
        /// </summary>
        public event EventHandler? IsDirtyChanged;

        /// <summary>
        /// The parameter changed event.
        /// </summary>
        public event EventHandler<DeviceDataChangedEventArgs>? ParameterDataChanged;
        /// <summary>
        /// Determines whether this instance is dirty.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            protected set
            {
                // The event fires only on a real transition, so repeated sets to the same value
                // stay silent and listeners are not flooded.
                if (this.isDirty != value)
                {
                    this.isDirty = value;
                    new EventArgs().Raise(this, ref this.IsDirtyChanged);
                }
            }
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        protected DeviceParameterCollection Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Gets or Sets the unique prefix.
        /// </summary>
        /// <value>
        /// The unique prefix.
        /// </value>
        protected string UniquePrefix { get; set; }

        /// <summary>
        /// Gets or Sets the lookup prefix.
        /// </summary>
        /// <value>
        /// The lookup prefix.
        /// </value>
        protected string LookupPrefix { get; set; }

        /// <summary>
        /// Gets the device parameter with the specified unique identifier.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns>
        /// The device parameter associated with the given unique ID.
        /// </returns>
        public IDeviceParameter this[string uniqueId]
        {
            get
            {
                // 'true' here actually means 'ignore case'
                return this[uniqueId, true];
            }
        }

        /// <summary>
        /// Gets the device parameter with the specified unique identifier.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
        /// <returns>
        /// The device parameter associated with the given unique ID.
        /// </returns>
        /// <exception cref="KeyNotFoundException">thrown when no device parameter with the given <paramref name="uniqueId"/> was found.</exception>
        public IDeviceParameter this[string uniqueId, bool ignoreCase]
        {
            get
            {
                // This goes through TryGetParameter, so the lookup prefix is added before the
                // search, just as it is for the Try methods.
                if (!this.TryGetParameter(uniqueId, ignoreCase, out IDeviceParameter parameter))
                {
                    // A missing key throws here, so callers that cannot be sure the id exists
                    // should use TryGetParameter, which returns false instead.
                    throw new KeyNotFoundException("Device Parameter with Unique ID: " + uniqueId + " was not found!");
                }

                return parameter;
            }
        }

        /// <summary>
        /// Attempts to find a device parameter with the given <paramref name="uniqueId"/>
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="parameter">The found device parameter on a success; <c>null</c> otherwise.</param>
        /// <returns>
        ///     <c>true</c> if a device parameter with the given <paramref name="uniqueId"/> was found; <c>false</c> otherwise.
        /// </returns>
        public bool TryGetParameter(string uniqueId, out IDeviceParameter parameter)
        {
            // The one-argument form always ignores case, matching the single-key indexer.
            return this.TryGetParameter(uniqueId, true, out parameter);
        }

        /// <summary>
        /// Attempts to find a device parameter with the given <paramref name="uniqueId" />
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="ignoreCase">if set to <c>true</c> ignore case.</param>
        /// <param name="parameter">The found device parameter on a success; <c>null</c> otherwise.</param>
        /// <returns>
        ///   <c>true</c> if a device parameter with the given <paramref name="uniqueId" /> was found; <c>false</c> otherwise.
        /// </returns>
        public bool TryGetParameter(string uniqueId, bool ignoreCase, out IDeviceParameter parameter)
        {
            // The prefix test always ignores case, whatever ignoreCase says, so a caller may pass
            // either the full id or the bare base id. For example, with LookupPrefix
            // "virtual-parameter-ch2-", the id "resolution" becomes
            // "virtual-parameter-ch2-resolution".
            if (!uniqueId.StartsWithOrdinal(this.LookupPrefix, true))
            {
                uniqueId = this.LookupPrefix + uniqueId;
            }

            // The search runs on the possibly prefixed id, so an id that already starts with the
            // prefix is never prefixed twice.
            return this.Parameters.TryGetParameter(uniqueId, ignoreCase, out parameter);
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<IDeviceParameter> GetEnumerator()
        {
            return ((IEnumerable<IDeviceParameter>)this.Parameters).GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IDeviceParameter>)this.Parameters).GetEnumerator();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is suppressed because Dispose(true) has already done all the cleanup.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed cleanup runs only when called from Dispose, not from a finalizer, since the
            // inner collection may already have been collected by then.
            if (!this.disposed && disposing)
            {
                // The handler is detached before the collection is disposed, so no dirty-state
                // change raised during disposal reaches this object.
                this.parameters.IsDirtyChanged -= this.ParametersOnIsDirtyChanged;
                this.parameters.Dispose();
                this.disposed = true;
            }
        }

        /// <summary>
        /// Creates the specified device parameter.
        /// </summary>
        /// <typeparam name="TData">The type of the data.</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="baseUniqueId">The unique identifier.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="widget">The widget.</param>
        /// <returns>New DeviceParameter</returns>
        protected virtual IDeviceParameter<TData> Create<TData>(string name, string baseUniqueId, TData defaultData, IValidator<TData> validator, Widgets widget = 0) where TData : IEquatable<TData>
        {
            // The stored unique id is UniquePrefix plus baseUniqueId. Lookups add LookupPrefix
            // instead, so the two prefixes must stay in step with the id the parameter type
            // finally reports.
            var dp = new VirtualParameter<TData>(name, this.UniquePrefix + baseUniqueId, defaultData, validator, widget);
            // Every parameter made here joins the shared collection, which is how it takes part in
            // dirty tracking, enumeration and lookup.
            this.Parameters.Add(dp);

            return dp;
        }

        /// <summary>
        /// Creates the specified device parameter.
        /// </summary>
        /// <typeparam name="TData">The type of the data.</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="baseUniqueId">The unique identifier.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="widget">The widget.</param>
        /// <returns>
        /// Device Parameter(IDeviceParameter&lt;TData&gt;)
        /// </returns>
        protected IDeviceParameter<TData> Create<TData>(string name, string baseUniqueId, TData defaultData, Widgets widget = 0) where TData : IEquatable<TData>
        {
            // With no validator given, an EmptyValidator is used, so a parameter created this way
            // gets no range or enumeration check from this class.
            return this.Create(name, baseUniqueId, defaultData, new EmptyValidator<TData>(), widget);
        }

        /// <summary>
        /// Handles the is dirty changed event of the parameters.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ParametersOnIsDirtyChanged(object? sender, EventArgs eventArgs)
        {
            // The state is copied from the collection instead of being set to true, so the flag
            // also clears when the collection becomes clean again.
            this.IsDirty = this.parameters.IsDirty;
        }

        /// <summary>
        /// Handles the parameter data changed event of the disables the paramters.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ParametersOnParameterDataChanged(object? sender, DeviceDataChangedEventArgs args)
        {
            // The original sender is passed on, so subscribers see the changed parameter itself.
            args.Raise(sender, ref this.ParameterDataChanged);
        }

        /// <summary>
        /// Bind this parameter collection to a global one.
        /// </summary>
        public abstract void BindToGlobal<T>(IDataCaptureDevice parent, DeviceParameterBindingCollection? bindings, string id) where T : IEquatable<T>;

        /// <summary>
        /// Bind this parameter collection to a global one.
        /// </summary>
        public abstract void BindToGlobal<T>(IDevice parent, DeviceParameterBindingCollection? bindings, string id) where T : IEquatable<T>;
    }
}
