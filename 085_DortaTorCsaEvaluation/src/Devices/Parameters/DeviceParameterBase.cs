namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using DortaTor.Csa.Evaluation.Interfaces;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.ThreadSafe;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Base class for device parameters.
    /// </summary>
    public abstract class DeviceParameterBase : IDeviceParameter
    {
        private readonly string name;
        private readonly UI.Widgets widget;
        private readonly string description;
        private bool isDisposed;
        private IAccessProvider accessControl;
        /// <summary>
        /// Parameters whose access control was never initialised fall back to this one shared
        /// provider at Private level, so they all lock on the same object.
        /// </summary>
        private static readonly IAccessProvider DefaultAccessControl = new AccessProvider(AccessLevel.Private);

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceParameterBase"/> class.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="widget">The widget to render this parameter with.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="name"/> is null or <paramref name="uniqueId"/> is null.</exception>
        protected DeviceParameterBase(string name, string uniqueId, UI.Widgets widget)
        {
            // Name and unique ID are checked before any field is set. The widget is stored without
            // a check.
            ExceptionHelpers.AssertParameterNotNull(name, nameof(name));
            ExceptionHelpers.AssertParameterNotNull(uniqueId, nameof(uniqueId));

            this.name = name;
            this.UniqueId = uniqueId;
            this.widget = widget;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceParameterBase"/> class.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="widget">The widget to render this parameter.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="name" /> is null or <paramref name="uniqueId" /> is null or <paramref name="description" /> is null.</exception>
        protected DeviceParameterBase(string name, string uniqueId, string description, UI.Widgets widget)
            : this(name, uniqueId, widget)
        {
            ExceptionHelpers.AssertParameterNotNull(description, nameof(description));

            this.description = description;
        }

        /// <summary>
        /// Occurs when data is changed.
        /// </summary>
        public event EventHandler<DeviceDataChangedEventArgs> DataChanged;

        /// <inheritdoc />
        public IAccessProvider AccessControl
        {
            // The disposed check comes first, so after Dispose every member that goes through
            // AccessControl throws ObjectDisposedException.
            get
            {
                if (this.isDisposed)
                {
                    throw new ObjectDisposedException("This device parameter has been disposed");
                }

                // Before InitAccessControl is called, the static default is returned. Locks taken
                // on it are therefore shared with every other uninitialised parameter.
                return this.accessControl ?? DefaultAccessControl;
            }
        }

        /// <inheritdoc/>
        public abstract Type DataType { get; }

        /// <inheritdoc/>
        public abstract bool IsReadOnly { get; }

        /// <inheritdoc/>
        public abstract bool IsDirty { get; }

        /// <inheritdoc />
        public string UniqueId { get; }

        /// <inheritdoc/>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <inheritdoc/>
        public string Description
        {
            // The constructor without a description leaves the field null, so callers get an empty
            // string instead.
            get { return this.description ?? string.Empty; }
        }

        /// <inheritdoc/>
        public UI.Widgets Widget
        {
            get
            {
                return this.widget;
            }
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "This naming choice is appropriate for our design.")]
        public object Data
        {
            get
            {
                // Access is asserted before the lock is taken, so a denied caller never blocks on
                // it. The lock object is the provider itself.
                this.AccessControl.AssertAccess(AccessLevel.Public);

                lock (this.AccessControl)
                {
                    return this.CastDataToObject(DeviceDataLevel.Software);
                }
            }
        }

        /// <inheritdoc/>
        public object GetData(DeviceDataLevel level)
        {
            this.AccessControl.AssertAccess(AccessLevel.Public);

            lock (this.AccessControl)
            {
                return this.CastDataToObject(level);
            }
        }

        /// <inheritdoc/>
        public abstract void SetToDefault();

        /// <inheritdoc />
        public IValidator Validator
        {
            get
            {
                this.AccessControl.AssertAccess(AccessLevel.Public);

                lock (this.AccessControl)
                {
                    return this.DoGetValidator();
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public void InitAccessControl(IAccessProvider provider)
        {
            // The provider can be set only once. A second call throws even when it passes the same
            // provider.
            provider.AssertNotNull(nameof(provider));

            if (this.accessControl != null)
            {
                throw new InvalidOperationException("AccessControl is already initialized!");
            }

            this.accessControl = provider;
        }

        /// <inheritdoc cref="IDeviceParameter.GetData" />
        /// <remarks>This method should be lock-free as the external locking mechanism is being used.</remarks>
        protected abstract object CastDataToObject(DeviceDataLevel level);

        /// <inheritdoc cref="IDeviceParameter.Validator"/>
        /// <remarks>This method should be lock-free as the external locking mechanism is being used.</remarks>
        protected abstract IValidator DoGetValidator();

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c>, managed resources should be disposed too; otherwise, only unmanaged resources should be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing. A call with disposing false also does nothing.
            if (this.isDisposed == false && disposing)
            {
                this.isDisposed = true;
                // Clearing the provider means a later AccessControl read would yield the default,
                // but the disposed flag makes it throw first.
                this.accessControl = null;
            }
        }

        /// <summary>
        /// Called when data is changed.
        /// </summary>
        /// <param name="e">The <see cref="DeviceDataChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDataChanged(DeviceDataChangedEventArgs e)
        {
            e.Raise(this, ref this.DataChanged);
        }
    }
}
