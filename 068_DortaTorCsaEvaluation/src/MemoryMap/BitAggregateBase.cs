/*
 * Base for bit aggregates, holding identity, width, an ordered slice list and a DataChanged event.
 * Storing and fetching data is left to DoGetData and DoSetData in subclasses. Every public data
 * access first checks the access level and then locks on the AccessControl object. Until
 * InitAccessControl supplies a provider, checks are skipped and a shared static read-write
 * provider is the lock object. Change events are raised only after a set reports a change, and
 * outside the lock.
 */
using System.Collections.Generic;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public abstract class BitAggregateBase<TBitSlice> : IBitAggregate
        where TBitSlice : IBitSlice
    {
        /// <summary>
        /// Shared by every instance that has no provider of its own, so all such instances also
        /// lock on this one object.
        /// </summary>
        private static readonly IAccessProvider DefaultAccessControl = new AccessProvider(AccessLevel.ReadWrite);

        #region Fields

        private readonly string uniqueId;
        private readonly string name;
        private readonly int width;
        private readonly string description;
        private readonly List<TBitSlice> slices = new List<TBitSlice>();

        /// <summary>
        /// Set at most once through InitAccessControl; null means no access checks.
        /// </summary>
        private IAccessProvider accessControl;

        #endregion Fields

        #region Constructors

        protected BitAggregateBase(string uniqueId, string name, int width)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty(uniqueId, "uniqueId");
            ExceptionHelpers.AssertStringNotNullOrEmpty(name, "name");
            // Zero is accepted as a width; only negative widths are rejected.
            ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(width, 0, "width");

            this.uniqueId = uniqueId;
            this.name = name;
            this.width = width;
        }

        protected BitAggregateBase(string uniqueId, string name, string description, int width)
            : this(uniqueId, name, width)
        {
            this.description = description;
        }

        #endregion Constructors

        #region Events

        public event System.EventHandler<DeviceDataChangedEventArgs> DataChanged;

        #endregion Events

        #region Properties

        public IAccessProvider AccessControl => this.accessControl ?? DefaultAccessControl;

        public string UniqueId => this.uniqueId;

        public string Name => this.name;

        public int Width => this.width;

        public string Description => this.description;

        public BigInteger Data
        {
            get
            {
                this.AssertAccess(AccessLevel.Read);

                lock (this.AccessControl)
                {
                    return this.DoGetData(DeviceDataLevel.Any);
                }
            }

            set
            {
                bool changed;

                this.AssertAccess(AccessLevel.Write);

                lock (this.AccessControl)
                {
                    // DoSetData returns whether the value actually changed, which decides whether
                    // DataChanged is raised.
                    changed = this.DoSetData(value);
                }

                if (changed)
                {
                    // Raised after the lock is released, so handlers that read Data again do not
                    // run inside this setter's lock.
                    this.OnDataChanged(new DeviceDataChangedEventArgs(DeviceDataLevel.Any));
                }
            }
        }

        public abstract BitElementState State { get; }

        public IEnumerable<TBitSlice> Slices => this.slices;

        /// <summary>
        /// Exposes the typed list through IEnumerable covariance, without copying it.
        /// </summary>
        IEnumerable<IBitSlice> IBitAggregate.Slices => (IEnumerable<IBitSlice>)this.slices;

        #endregion Properties

        #region Public Methodss

        public BigInteger GetData(DeviceDataLevel level)
        {
            this.AssertAccess(AccessLevel.Read);

            lock (this.AccessControl)
            {
                return this.DoGetData(level);
            }
        }

        public void InitAccessControl(IAccessProvider provider)
        {
            provider.AssertNotNull(nameof(provider));

            if (this.accessControl != null)
            {
                // A second call is rejected even with the same provider, so the lock object and
                // access rules cannot change once set.
                throw new System.InvalidOperationException("AccessControl is already initialized!");
            }

            this.accessControl = provider;
        }

        #endregion Public Methodss

        protected void OnDataChanged(DeviceDataChangedEventArgs e)
        {
            e.Raise(this, ref this.DataChanged);
        }

        protected abstract BigInteger DoGetData(DeviceDataLevel level);

        protected abstract bool DoSetData(BigInteger newData);

        protected void AssertAccess(AccessLevel level)
        {
            // Without an explicit provider every access is allowed, even though AccessControl then
            // returns the read-write default.
            if (this.accessControl == null)
            {
                return;
            }

            this.AccessControl.AssertAccess(level);
        }

        protected void DoAddSlice(TBitSlice slice)
        {
            // Not locked and does not check ownership; BitFieldBase.AddSlice checks that the slice
            // points back to this field.
            this.slices.Add(slice);
        }
    }
}
