namespace DortaTor.Csa.Evaluation.MemoryMap.Standard
{
    using System;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.MemoryMap.Converters;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.ThreadSafe;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A formatted register field implementation that holds a value from a device.
    /// </summary>
    /// <typeparam name="TData">The type of the data held by this field.</typeparam>
    public sealed class BitField<TData> : BitFieldBase<BitSlice>, IDeviceParameter<TData>, IHexParameter where TData : IEquatable<TData>
    {
        private static readonly Type TDataType = typeof(TData);
        private readonly IBitConverter<TData> bitConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitField{TData}" /> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="accessMode">The access mode.</param>
        /// <param name="sideEffects">The side effects.</param>
        /// <param name="widget">The widget.</param>
        /// <param name="bitConverter">The bit converter.</param>
        public BitField(string uniqueId, string name, int width, BitAccessMode accessMode, BitSideEffect sideEffects, Widgets widget, IBitConverter<TData> bitConverter)
            : base(uniqueId, name, width, accessMode, sideEffects, widget)
        {
            ExceptionHelpers.AssertParameterNotNull(bitConverter, nameof(bitConverter));
            this.bitConverter = bitConverter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitField{TData}" /> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="width">The width.</param>
        /// <param name="accessMode">The access mode.</param>
        /// <param name="sideEffects">The side effects.</param>
        /// <param name="widget">The widget.</param>
        /// <param name="bitConverter">The bit converter.</param>
        public BitField(string uniqueId, string name, string description, int width, BitAccessMode accessMode, BitSideEffect sideEffects, Widgets widget, IBitConverter<TData> bitConverter)
            : base(uniqueId, name, description, width, accessMode, sideEffects, widget)
        {
            ExceptionHelpers.AssertParameterNotNull(bitConverter, nameof(bitConverter));
            ExceptionHelpers.AssertParameterNotNull(description, nameof(description));
            this.bitConverter = bitConverter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitField{TData}" /> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="accessMode">The access mode.</param>
        /// <param name="widget">The widget.</param>
        /// <param name="bitConverter">The bit converter.</param>
        public BitField(string uniqueId, string name, int width, BitAccessMode accessMode, Widgets widget, IBitConverter<TData> bitConverter)
            : this(uniqueId, name, width, accessMode, BitSideEffect.None, widget, bitConverter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitField{TData}" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="accessMode">The access mode.</param>
        /// <param name="bitConverter">The bit converter.</param>
        public BitField(string name, int width, BitAccessMode accessMode, IBitConverter<TData> bitConverter)
            : this(Guid.NewGuid().ToString(), name, width, accessMode, Widgets.Default, bitConverter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitField{TData}" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="accessMode">The access mode.</param>
        /// <param name="widget">The widget.</param>
        /// <param name="bitConverter">The bit converter.</param>
        public BitField(string name, int width, BitAccessMode accessMode, Widgets widget, IBitConverter<TData> bitConverter)
            : this(Guid.NewGuid().ToString(), name, width, accessMode, widget, bitConverter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitField{TData}" /> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="width">The width.</param>
        /// <param name="accessMode">The access mode.</param>
        /// <param name="sideEffects">The side effects.</param>
        /// <param name="widget">The widget.</param>
        /// <param name="bitConverter">The bit converter.</param>
        /// <param name="documentation">The documentation.</param>
        public BitField(
            string uniqueId,
            string name,
            string description,
            int width,
            BitAccessMode accessMode,
            BitSideEffect sideEffects,
            Widgets widget,
            IBitConverter<TData> bitConverter,
            string documentation)
            : this(uniqueId, name, description, width, accessMode, sideEffects, widget, bitConverter)
        {
            this.Documentation = documentation;
        }

        /// <summary>
        /// Gets the state of the bitfield as whole (dirty vs insync).
        /// </summary>
        public override BitElementState State
        {
            get
            {
                BitElementState parameterState = BitElementState.Default;

                // Read access is checked before taking the lock and throws if denied.
                this.AssertAccess(AccessLevel.Read);

                lock (this.AccessControl)
                {
                    // Dirty wins over InSync: one dirty slice makes the whole field dirty. With no
                    // slices the state stays Default.
                    if (this.Slices.Any(s => s.State == BitElementState.Dirty))
                    {
                        parameterState = BitElementState.Dirty;
                    }
                    else if (this.Slices.Any(s => s.State == BitElementState.InSync))
                    {
                        parameterState = BitElementState.InSync;
                    }

                    return parameterState;
                }
            }
        }

        /// <summary>
        /// Gets or sets the User Data held by this element.
        /// </summary>
        public TData Data
        {
            get => this.GetData(DeviceDataLevel.User);
            // The setter drops the validation result, so an invalid or denied write is silently
            // ignored.
            set => this.TrySetData(value, out ValidationResult result);
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        public override Type DataType => TDataType;

        /// <summary>
        /// Gets a validator object used for validating values that are entered for this element.
        /// </summary>
        public IValidator<TData> Validator
        {
            get
            {
                this.AssertAccess(AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.bitConverter;
                }
            }
        }

        /// <summary>
        /// Gets the width of the binary data contained in the parameter.
        /// </summary>
        public int HexParameterBitsWidth => this.Width;

        /// <summary>
        /// Gets the data held by this element converted to <typeparamref name="TData"/>.
        /// </summary>
        /// <param name="level">The level of data to return.</param>
        /// <returns>
        /// The data held by this element.
        /// </returns>
        public TData GetData(DeviceDataLevel level)
        {
            this.AssertAccess(AccessLevel.Read);

            lock (this.AccessControl)
            {
                return this.bitConverter.ConvertFromBigInteger(this.DoGetData(level));
            }
        }

        /// <summary>
        /// Tries to set the data held by this element.
        /// </summary>
        /// <param name="data">The new value of data held by this element.</param>
        /// <param name="result">The result <see cref="ValidationResult" />.</param>
        /// <returns>
        /// True if the set succeeded.  False if it did not succeed.
        /// </returns>
        public bool TrySetData(TData data, out ValidationResult result)
        {
            bool dataChanged = false;

            // Validation runs before access is checked, so an invalid value reports its validation
            // error even without write access.
            result = this.bitConverter.Validate(data);

            if (!result.IsError)
            {
                // Lacking write access returns an error result rather than throwing, unlike reads,
                // which assert.
                if (this.AccessControl.CheckAccess(AccessLevel.Write))
                {
                    lock (this.AccessControl)
                    {
                        dataChanged = this.DoSetData(this.bitConverter.ConvertToBigInteger(data));
                    }
                }
                else
                {
                    result = new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.InternalValidationError, "Could not access the parameter for writing!");
                }
            }

            // The change event is raised outside the lock, so handlers can read this field without
            // holding it.
            if (dataChanged)
            {
                this.OnDataChanged(new DeviceDataChangedEventArgs(DeviceDataLevel.User));
            }

            return dataChanged;
        }

        /// <summary>
        /// Gets the data held by this bit field assembled from its slices.
        /// </summary>
        /// <param name="level">The level of data to get.</param>
        /// <returns>A big integer holding the data of this bit field.</returns>
        protected override BigInteger DoGetData(DeviceDataLevel level)
        {
            BigInteger result = BigInteger.Zero;
            // Each slice inserts its bits into the running value, so the field value is built up
            // slice by slice starting from zero.
            this.Slices.ForEach(slice => result = slice.InsertSliceData(level, result));
            return result;
        }

        /// <summary>
        /// Sets the data held by this bit field by applying it to each of its slices.
        /// </summary>
        /// <param name="newData">The value to set to.</param>
        /// <returns>True if any slice data changed.  False otherwise.</returns>
        protected override bool DoSetData(BigInteger newData)
        {
            bool dataChanged = false;

            // The non-short-circuit OR makes every slice receive the new data even after one
            // reports a change.
            this.Slices.ForEach(slice => dataChanged |= slice.ApplyNewSourceData(newData));

            return dataChanged;
        }

        /// <summary>
        /// Gets the data held by this element represented as an object.
        /// </summary>
        /// <param name="level">The level of data to get.</param>
        /// <returns>
        /// An object that represents the data held by this element.
        /// </returns>
        protected override object DoGetDataObject(DeviceDataLevel level)
        {
            return this.GetData(level);
        }

        /// <summary>
        /// Gets an object which can be used for validating data changed on this element.
        /// </summary>
        /// <returns>
        /// A basic validation object.
        /// </returns>
        protected override IValidator DoGetValidator()
        {
            return this.bitConverter;
        }
    }
}
