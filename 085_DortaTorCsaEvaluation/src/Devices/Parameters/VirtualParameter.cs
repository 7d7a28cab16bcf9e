namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    using System;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.ThreadSafe;
    using DortaTor.Csa.Validation;

    /// <inheritdoc cref="IDeviceParameter{TData}" />
    /// <summary>
    /// Default virtual parameter implementation.
    /// </summary>
    /// <typeparam name="TData">Type of parameter data.</typeparam>
    /// <remarks>This device parameter is used to change the software value of it (DeviceDataLevel.Software). Supports auto device synchronization which change DeviceDataLevel.Software and DeviceDataLevel.Device at once,
    /// so if <see cref="AutoSync"/> is true <see cref="Sync"/> method is obsolete.
    /// Given virtual parameter does not touch the device at all. It's value can be after different further processed (e.g. to find matching
    /// register settings targeting the device or evaluation reading from the current device state.</remarks>
    public class VirtualParameter<TData> : DeviceParameterBase<TData>, IVirtualParameter<TData>
        where TData : IEquatable<TData>
    {
        /// <summary>
        /// The virtual parameter unique ID prefix
        /// </summary>
        public const string VirtualParameterUniqueIdPrefix = "virtual-parameter-";

        /// <summary>
        /// With auto-sync on by default, a new parameter is never dirty, and Device reads return
        /// the software value.
        /// </summary>
        private bool autoSync = true;

        private readonly IValidator<TData> validator;
        private TData softwareData;
        private TData deviceData;
        private TData defaultData;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameter{TData}" /> class.
        /// </summary>
        /// <param name="name">Name of parameter. State parameter name here. Types are checked in runtime to be e.g. IEquatable.</param>
        /// <param name="uniqueId">Internal unique id for inter-plugin communication.</param>
        /// <param name="defaultData">The default data.</param>
        public VirtualParameter(string name, string uniqueId, TData defaultData)
            : this(name, uniqueId, defaultData, new EmptyValidator<TData>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameter{TData}" /> class.
        /// </summary>
        /// <param name="name">Name of parameter. State parameter name here. Types are checked in runtime to be e.g. IEquatable.</param>
        /// <param name="uniqueId">Internal unique id for inter-plugin communication.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="widget">The widget to render this parameter with.</param>
        public VirtualParameter(string name, string uniqueId, TData defaultData, UI.Widgets widget)
            : this(name, uniqueId, defaultData, new EmptyValidator<TData>(), widget)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameter{TData}" /> class.
        /// </summary>
        /// <param name="name">Name of parameter. State parameter name here. Types are checked in runtime to be e.g. IEquatable.</param>
        /// <param name="uniqueId">Internal unique id for inter-plugin communication.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        public VirtualParameter(string name, string uniqueId, TData defaultData, IValidator<TData> validator)
            : this(name, uniqueId, defaultData, validator, UI.Widgets.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameter{TData}" /> class.
        /// </summary>
        /// <param name="name">Name of parameter. State parameter name here. Types are checked in runtime to be e.g. IEquatable.</param>
        /// <param name="uniqueId">Internal unique id for inter-plugin communication.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="widget">The widget to render this parameter with.</param>
        public VirtualParameter(string name, string uniqueId, TData defaultData, IValidator<TData> validator, UI.Widgets widget)
            : this(name, uniqueId, defaultData, validator, widget, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameter{TData}"/> class.
        /// </summary>
        /// <param name="name">Name of parameter. State parameter name here. Types are checked in runtime to be e.g. IEquatable.</param>
        /// <param name="uniqueId">Internal unique id for inter-plugin communication.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="widget">The widget.</param>
        /// <param name="maxHexBitsLength">Max length of bits width.</param>
        public VirtualParameter(string name, string uniqueId, TData defaultData, IValidator<TData> validator, UI.Widgets widget, int maxHexBitsLength)
            : this(name, VirtualParameterUniqueIdPrefix, uniqueId, defaultData, validator, widget)
        {
            // Bool always gets 4 and byte always gets 8. Any other type takes the argument, which
            // is -1 when a shorter constructor was used. For example, an int parameter built with
            // the five-argument constructor gets -1.
            this.HexParameterBitsWidth = this.DataType == typeof(bool) ? 4 : this.DataType == typeof(byte) ? 8 : maxHexBitsLength;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameter{TData}" /> class.
        /// </summary>
        /// <param name="name">Name of parameter. State parameter name here. Types are checked in runtime to be e.g. IEquatable.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="uniqueId">Internal unique id for inter-plugin communication.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="widget">The widget.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="name" /> is null or <paramref name="validator" /> is null.</exception>
        protected VirtualParameter(string name, string prefix, string uniqueId, TData defaultData, IValidator<TData> validator, UI.Widgets widget)
            : base(name, prefix + uniqueId, widget)
        {
            ExceptionHelpers.AssertParameterNotNull(validator, nameof(validator));

            // All three levels start equal, so the parameter begins clean and SetToDefault-style
            // comparisons start from a matching state.
            this.softwareData = defaultData;
            this.defaultData = defaultData;
            this.deviceData = defaultData;
            this.validator = validator;
        }


        /// <inheritdoc />
        public override IValidator<TData> Validator
        {
            get
            {
                return this.validator;
            }
        }

        /// <inheritdoc />
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc />
        public int HexParameterBitsWidth { get; protected set; }

        /// <inheritdoc />
        public override bool IsDirty
        {
            get
            {
                this.AccessControl.AssertAccess(AccessLevel.Public);

                lock (this.AccessControl)
                {
                    // Dirty requires auto-sync to be off, at least one of the two values to be
                    // non-null, and software to differ from device. For example, software null
                    // with device 5 is dirty, while both null is clean.
                    return this.autoSync == false &&
                           (this.softwareData != null || this.deviceData != null) &&
                           (this.softwareData?.Equals(this.deviceData) != true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this control field is to be auto-synced, when software-side parameter modified its device-side counter-part is modified as well (both values are treated as in-sync).
        /// </summary>
        /// <value>
        /// <c>true</c> if to be auto-synced; otherwise, <c>false</c>.
        /// </value>
        public bool AutoSync
        {
            get
            {
                return this.autoSync;
            }
            set
            {
                // This must run before the flag is stored. Once autoSync is true, Sync returns
                // early and the pending software value would never reach the device field.
                if (this.IsDirty && value)
                {
                    this.Sync();
                }

                if (this.autoSync && !value)
                {
                    lock (this.AccessControl)
                    {
                        this.deviceData = this.softwareData;
                    }
                }

                this.autoSync = value;
            }
        }

        /// <inheritdoc />
        /// <remarks>Visibility change of this member from SetData to TrySetData as we need to modify signal to pass (and resolve) validation result to external observers.
        /// This way we can cleanly fix the issue when GUI does not allow to pass invalid value.</remarks>
        /// <exception cref="System.ArgumentException">Parameter data type is not the same as given data type</exception>
        public void SetData(DeviceDataLevel level, TData data)
        {
            ValidationResult validationResult;
            // The validation result is discarded. Callers that need it must use TrySetData.
            this.TrySetData(level, data, out validationResult);
        }

        /// <inheritdoc />
        public override TData GetData(DeviceDataLevel level)
        {
            switch (level)
            {
                case DeviceDataLevel.Software:
                    return this.softwareData;
                case DeviceDataLevel.Device:
                    // While auto-sync is on, the stored device value is ignored and the software
                    // value stands in for it.
                    return this.autoSync ? this.softwareData : this.deviceData;
                default:
                    // Any level other than Software or Device reads the default value.
                    return this.defaultData;
            }
        }

        /// <inheritdoc />
        /// <exception cref="System.InvalidOperationException">Value could not be synchronized at this point in time! Please make sure this parameter is in valid state before Sync is called.</exception>
        public virtual void Sync()
        {
            TData oldData;
            bool changed = false;
            // Syncing needs Private access, while reading dirty state needs only Public.
            this.AccessControl.AssertAccess(AccessLevel.Private);

            lock (this.AccessControl)
            {
                // With auto-sync on there is nothing pending, so no event is raised.
                if (this.autoSync)
                {
                    return;
                }

                changed = SetDataField(ref this.deviceData, out oldData, this.softwareData);
            }

            // The event is raised after the lock is released, so handlers may read this parameter
            // without contending for the lock.
            if (changed)
            {
                this.OnDataChanged(new DeviceDataChangedEventArgs(DeviceDataLevel.Device));
            }
        }

        /// <summary>
        /// Sets the parameter data.
        /// </summary>
        /// <param name="level">The level of data to set.</param>
        /// <param name="data">The data.</param>
        /// <exception cref="System.ArgumentException">Parameter data type is not the same as given data type</exception>
        protected override void DoSetData(DeviceDataLevel level, TData data)
        {
            bool changed = false;
            TData oldData;
            this.AccessControl.AssertAccess(AccessLevel.Private);

            lock (this.AccessControl)
            {
                switch (level)
                {
                    case DeviceDataLevel.Software:
                        changed = SetDataField(ref this.softwareData, out oldData, data);
                        break;
                    case DeviceDataLevel.Device:
                        // While auto-sync is on, a Device write goes to the software value. The
                        // event then reports Software, not the requested level.
                        if (this.autoSync)
                        {
                            level = DeviceDataLevel.Software;
                            changed = SetDataField(ref this.softwareData, out oldData, data);
                        }
                        else
                        {
                            changed = SetDataField(ref this.deviceData, out oldData, data);
                        }
                        break;
                    default:
                        // Any level other than Software or Device writes the default value.
                        changed = SetDataField(ref this.defaultData, out oldData, data);
                        break;
                }
            }

            if (changed)
            {
                this.OnDataChanged(new DeviceDataChangedEventArgs(level));
            }
        }

        private static bool SetDataField(ref TData dataField, out TData oldData, TData newData)
        {
            bool changed = false;
            oldData = dataField;
            // The comparison is null-aware and no assignment happens when values are equal. For
            // example, 3 replaced by 3 returns false and raises no event, while null replaced by a
            // value returns true. oldData always gets the previous value.
            if ((dataField == null && newData != null)
                || (dataField != null && !dataField.Equals(newData)))
            {
                dataField = newData;
                changed = true;
            }

            return changed;
        }
    }
}
