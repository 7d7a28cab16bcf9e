/*
 * Adds the device-parameter side to a bit aggregate: access mode, side effects, a UI widget,
 * validation, documentation and a combined state derived from the slices. Each getter follows the
 * base pattern: check read access, then lock on AccessControl. Subclasses supply the typed data
 * object and the validator. Slices are added only when they already point back to this field. They
 * report changes back through NotifySliceDataChanged so the field raises its own DataChanged.
 * Write-strobe access can lift the read-only flag when the field's side effects allow write
 * strobes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public abstract class BitFieldBase<TBitSlice>
        : BitAggregateBase<TBitSlice>, IBitField, IWriteStrobeBehaviour
        where TBitSlice : IBitSlice
    {
        #region Fields

        private readonly BitAccessMode accessMode;
        private readonly BitSideEffect sideEffects;
        private readonly Widgets widget;

        /// <summary>
        /// Explicit-interface state. Setting it true may clear IsReadOnly, and setting it false
        /// again does not bring IsReadOnly back.
        /// </summary>
        private bool writeStrobeAccess;

        #endregion Fields

        #region Constructors

        protected BitFieldBase(string uniqueId, string name, int width, BitAccessMode accessMode, BitSideEffect sideEffects, Widgets widget)
            : base(uniqueId, name, width)
        {
            this.accessMode = accessMode;
            this.sideEffects = sideEffects;
            this.widget = widget;
            // Read through the AccessMode getter. No provider exists yet at this point, so the
            // check is skipped and the shared default provider is locked.
            this.IsReadOnly = this.AccessMode == BitAccessMode.ReadOnly;
            this.FunctionalGroups = new List<string>();
        }

        protected BitFieldBase(string uniqueId, string name, string description, int width, BitAccessMode accessMode, BitSideEffect sideEffects, Widgets widget)
           : base(uniqueId, name, description, width)
        {
            this.accessMode = accessMode;
            this.sideEffects = sideEffects;
            this.widget = widget;
            this.IsReadOnly = this.AccessMode == BitAccessMode.ReadOnly;
            this.FunctionalGroups = new List<string>();
        }

        /// <summary>
        /// Convenience overload with no side effects.
        /// </summary>
        protected BitFieldBase(string uniqueId, string name, int width, BitAccessMode accessMode, Widgets widget)
            : this(uniqueId, name, width, accessMode, BitSideEffect.None, widget)
        {
        }

        #endregion Constructors

        #region Properties

        public abstract System.Type DataType { get; }

        public BitAccessMode AccessMode
        {
            get
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.accessMode;
                }
            }
        }

        public BitSideEffect SideEffects
        {
            get
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.sideEffects;
                }
            }
        }

        public override BitElementState State
        {
            get
            {
                BitElementState state = BitElementState.Default;

                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                // IsDirty locks and then calls this getter, which locks the same object again.
                // Monitor locks allow this because the same thread already holds the lock.
                lock (this.AccessControl)
                {
                    // Dirty on any slice wins over InSync on any slice. With no slices, or all
                    // slices Default, the field reports Default.
                    if (this.Slices.Any(s => s.State == BitElementState.Dirty))
                    {
                        state = BitElementState.Dirty;
                    }
                    else if (this.Slices.Any(s => s.State == BitElementState.InSync))
                    {
                        state = BitElementState.InSync;
                    }

                    return state;
                }
            }
        }

        public Widgets Widget => this.widget;

        /// <summary>
        /// Starts from AccessMode being ReadOnly; after that, only the WriteStrobeAccess setter
        /// changes it.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        public bool IsDirty
        {
            get
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.State == BitElementState.Dirty;
                }
            }
        }

        object IDeviceParameter.Data
        {
            get
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.DoGetDataObject(DeviceDataLevel.Any);
                }
            }
        }

        bool IWriteStrobeBehaviour.WriteStrobeAccess
        {
            get
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.writeStrobeAccess;
                }
            }

            set
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Write);

                lock (this.AccessControl)
                {
                    this.writeStrobeAccess = value;

                    // Enabled strobe access lifts read-only only when the field is currently
                    // read-only and its own SideEffects include WriteStrobeEffect.
                    if (this.writeStrobeAccess
                        && this.IsReadOnly
                        && (this.SideEffects & BitSideEffect.WriteStrobeEffect) != 0)
                    {
                        this.IsReadOnly = false;
                    }
                }
            }
        }

        public IValidator Validator
        {
            get
            {
                this.AssertAccess(ThreadSafe.AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.DoGetValidator();
                }
            }
        }

        #region IDocumentedParameter Implementation

        /// <summary>
        /// Gets or sets the documentation of this parameter.
        /// </summary>
        public string Documentation { get; set; }

        /// <summary>
        /// Gets or sets the functional groups this parameter is a part of.
        /// </summary>
        public List<string> FunctionalGroups { get; set; }

        #endregion IDocumentedParameter Implementation

        #endregion Properties

        #region Public Methods

        public void AddSlice(TBitSlice bitSlice)
        {
            // Reference comparison: the slice's SourceBinding must already hold this very field,
            // otherwise ArgumentException is thrown and nothing is added.
            if (this == bitSlice.SourceBinding.Element)
            {
                this.DoAddSlice(bitSlice);
            }
            else
            {
                throw new System.ArgumentException(
                    "The given slice's source element must be set to this bit field before adding the slice to the collection.",
                    "bitSlice");
            }
        }

        /// <summary>
        /// Lets a slice raise this field's DataChanged with the slice's own event data.
        /// </summary>
        public void NotifySliceDataChanged(DeviceDataChangedEventArgs e)
        {
            this.OnDataChanged(e);
        }

        public virtual void SetToDefault()
        {
            bool changed;

            this.AssertAccess(ThreadSafe.AccessLevel.Write);

            lock (this.AccessControl)
            {
                // The default-level value is written as the current value, all inside one lock.
                // The event is raised only if DoSetData reports a change.
                BigInteger data = this.DoGetData(DeviceDataLevel.Default);
                changed = this.DoSetData(data);
            }

            if (changed)
            {
                this.OnDataChanged(new DeviceDataChangedEventArgs(DeviceDataLevel.Any));
            }
        }

        object IDeviceParameter.GetData(DeviceDataLevel level)
        {
            this.AssertAccess(ThreadSafe.AccessLevel.Read);

            lock (this.AccessControl)
            {
                return this.DoGetDataObject(level);
            }
        }

        #endregion Public Methods

        #region Abstract Methods

        protected abstract object DoGetDataObject(DeviceDataLevel level);

        protected abstract IValidator DoGetValidator();

        #endregion
    }
}
