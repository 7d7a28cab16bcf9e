using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Bit Field that supports alternate pages
    /// </summary>
    public sealed class PagedBitField<TData> : BitFieldBase<IPagedBitSlice>, IPagedBitField, IPagedBitElement, IPagedDeviceParameter<TData> 
        where TData : IEquatable<TData>
    {
        /// <summary>
        /// Cached once per closed generic type so DataType does not call typeof on every access.
        /// </summary>
        private static readonly Type TDataType = typeof(TData);

        private readonly PageGroup pageGroup;

        private readonly IBitConverter<TData> bitConverter;

        private PagedDeviceParameterWrapperGenerator<TData> wrapperGenerator;

        #region Public

        /// <summary>
        /// Initializes a new instance of the PagedBitField class. 
        /// </summary>
        /// <param name="uniqueId">Machine Unique Identifier string</param>
        /// <param name="name">User Friendly Name of the Function Element.</param>
        /// <param name="width">Total Width of the Bit Element</param>
        /// <param name="accessMode">Access mode of this Bit Field</param>
        /// <param name="sideEffects">Side Effects that this Bit Field triggers</param>
        /// <param name="widget">UI abstraction widget associated with this Bit Field</param>
        /// <param name="bitConverter">A converter object to handle the raw data</param>
        /// <param name="pageGroup">The Page Group this Bit Field belongs to</param>
        public PagedBitField(
            string uniqueId, string name, int width, BitAccessMode accessMode,
            BitSideEffect sideEffects, Widgets widget, IBitConverter<TData> bitConverter, PageGroup pageGroup)
            : base(uniqueId, name, width, accessMode, sideEffects, widget)
        {
            // Both checks run before any field is assigned, so a failed check leaves nothing
            // registered with a page group.
            ExceptionHelpers.AssertParameterNotNull(bitConverter, nameof(bitConverter));
            ExceptionHelpers.AssertParameterNotNull(pageGroup, nameof(pageGroup));

            this.bitConverter = bitConverter;
            this.pageGroup = pageGroup;

            // The page group is the lock so that fields built on different threads for the same
            // group register one at a time.
            lock (pageGroup)
            {
                // Registration happens inside the constructor, so this field is visible to the
                // group before any derived setup or the Documentation assignment in the longer
                // constructor.
                pageGroup.AddBitField(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the PagedBitField class. 
        /// This constructor doesn't take side effects as parameter
        /// </summary>
        /// <param name="uniqueId">Machine Unique Identifier string</param>
        /// <param name="name">User Friendly Name of the Function Element.</param>
        /// <param name="width">Total Width of the Bit Element</param>
        /// <param name="accessMode">Access mode of this Bit Field</param>
        /// <param name="widget">UI abstraction widget associated with this Bit Field</param>
        /// <param name="bitConverter">A converter object to handle the raw data</param>
        /// <param name="pageGroup">The Page Group this Bit Field belongs to</param>
        public PagedBitField(
            string uniqueId, string name, int width, BitAccessMode accessMode,
            Widgets widget, IBitConverter<TData> bitConverter, PageGroup pageGroup)
            : this(uniqueId, name, width, accessMode, BitSideEffect.None, widget, 
                  bitConverter, pageGroup)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PagedBitField class. 
        /// </summary>
        /// <param name="uniqueId">Machine Unique Identifier string</param>
        /// <param name="name">User Friendly Name of the Function Element.</param>
        /// <param name="width">Total Width of the Bit Element</param>
        /// <param name="accessMode">Access mode of this Bit Field</param>
        /// <param name="sideEffects">Side Effects that this Bit Field triggers</param>
        /// <param name="widget">UI abstraction widget associated with this Bit Field</param>
        /// <param name="bitConverter">A converter object to handle the raw data</param>
        /// <param name="pageGroup">The Page Group this Bit Field belongs to</param>
        /// <param name="documentation">Documentation for the Paged Bit Field</param>
        public PagedBitField(
            string uniqueId, string name, int width, BitAccessMode accessMode,
            BitSideEffect sideEffects, Widgets widget, IBitConverter<TData> bitConverter,
            PageGroup pageGroup, string documentation)
            : this(uniqueId, name, width, accessMode, sideEffects, widget, bitConverter, pageGroup)
        {
            // Set after the chained constructor has already registered this field with its page
            // group.
            Documentation = documentation;
        }

        /// <summary>
        /// Gets the Page Group this Bit Field belongs to
        /// </summary>
        public PageGroup PageGroup
        {
            get { return pageGroup; }
        }

        /// <summary>
        /// Gets the common DeviceDataStore State
        /// </summary>
        public override BitElementState State
        {
            // Follows the page group's active page, so the reported state changes when the active
            // page changes even if no data was written.
            get { return GetState(pageGroup.ActivePageIndex); }
        }

        /// <summary>
        /// Gets and Sets the Device Data based on a given paging index
        /// </summary>
        public TData Data
        {
            // Reads the Pending level of the active page, so a value just assigned through the
            // setter reads back here before it reaches the device.
            get { return GetData(DeviceDataLevel.Pending); }
            set
            {
                // The validation result is discarded, so a rejected value or a denied write is
                // silently ignored by this setter.
                TrySetData(this.pageGroup.ActivePageIndex, value, out var dumpResult);
            }
        }

        /// <summary>
        /// Gets the System type for the data
        /// </summary>
        public override Type DataType
        {
            get { return TDataType; }
        }

        /// <summary>
        /// Gets the validator for the data
        /// </summary>
        public IValidator<TData> Validator => bitConverter;

        /// <summary>
        /// Gets the Page Group information of this Bit Field
        /// </summary>
        public IPageGroupInfo PageGroupInfo => PageGroup;

        #endregion

        #region IPagedBitField<TData> Members

        /// <summary>
        /// Gets the specific data for the given Page Index and Data Level
        /// </summary>
        /// <param name="pageIndex">Target Page Index</param>
        /// <param name="level">Desired DataLevel</param>
        /// <returns>Requested data</returns>
        public TData GetData(int pageIndex, DeviceDataLevel level)
        {
            AssertAccess(AccessLevel.TargetRead);
            lock (AccessControl)
            {
                // Conversion runs inside the lock so slices cannot change between being assembled
                // and being converted.
                return bitConverter.ConvertFromBigInteger(DoGetData(pageIndex, level));
            }
        }

        public IIndexedDeviceParameterCollection<TData> Wrappers
        {
            get
            {
                // Built lazily on first use and then reused, so every caller gets the same wrapper
                // collection.
                return this.wrapperGenerator = this.wrapperGenerator ?? new PagedDeviceParameterWrapperGenerator<TData>(this);
            }
        }

        IIndexedDeviceParameterCollection IPagedDeviceParameter.Wrappers => this.Wrappers;

        /// <summary>
        /// Sets data given IData instance and a given Page Index
        /// </summary>
        /// <param name="pageIndex">Target Page Index</param>
        /// <param name="data">New Data to be set</param>
        /// <param name="result">Validation Result</param>
        /// <returns>True if data was set within the valid ranges, false otherwise.</returns>
        public bool TrySetData(int pageIndex, TData data, out ValidationResult result)
        {
            bool dirty = false;
            // Validation runs before the access check, so an invalid value reports its validation
            // error even when writing is not allowed.
            result = bitConverter.Validate(data);

            if (!result.IsError)
            {
                if (AccessControl.CheckAccess(AccessLevel.TargetWrite))
                {
                    lock (AccessControl)
                    {
                        // Only the slice update is locked; the change notice below is raised
                        // outside the lock so handlers can read this field without holding it.
                        dirty = DoSetData(pageIndex, bitConverter.ConvertToBigInteger(data));
                    }
                    if (dirty)
                    {
                        // Raised only when at least one slice reported a change, so writing the
                        // current value sends no notice.
                        OnDataChanged(
                            new IndexedDeviceDataChangedEventArgs(pageIndex, DeviceDataLevel.Pending));
                    }
                }
                else
                {
                    // Replaces the successful validation result so the caller can tell a denied
                    // write from a valid value that changed nothing.
                    result = new ValidationResult(ValidationMessageType.Invalid, ValidationMessageCode.AccessDenied,
                    "Write Access is not available for this Bit Field!");
                }
            }
            // False means the value was invalid, the write was denied, or the value was already
            // present; the result tells these cases apart.
            return dirty;
        }

        /// <summary>
        /// Gets the data for the Current Page.
        /// </summary>
        /// <param name="level">DataLevel as Required.</param>
        /// <returns>Requested data</returns>
        public TData GetData(DeviceDataLevel level)
        {
            return GetData(pageGroup.ActivePageIndex, level);
        }

        /// <summary>
        /// Sets data given IData instance and Active Page Index
        /// </summary>
        /// <param name="data">New Data to be set</param>
        /// <param name="result">Validation Result</param>
        /// <returns>True if data was set within the valid ranges, false otherwise.</returns>
        public bool TrySetData(TData data, out ValidationResult result)
        {
            return TrySetData(pageGroup.ActivePageIndex, data, out result);
        }

        /// <summary>
        /// Sets the Bit Field to Factory Default (Power On Reset) value for all pages
        /// </summary>
        public override void SetToDefault()
        {
            // Notices are gathered first and raised after the lock is released, one for each page
            // that actually changed.
            var allNotifications = new List<DeviceDataChangedEventArgs>();
            AssertAccess(AccessLevel.TargetWrite);
            lock (AccessControl)
            {
                // Resets every page in the group, not only the active one.
                for (int pageIndex = 0; pageIndex < PageGroup.PageCount; pageIndex++)
                {
                    // Each page gets its own Default-level value, which is then written back as
                    // that page's pending data.
                    if (DoSetData(pageIndex, DoGetData(pageIndex, DeviceDataLevel.Default)))
                    {
                        allNotifications.Add(new IndexedDeviceDataChangedEventArgs(pageIndex, DeviceDataLevel.Pending));
                    }
                }
            }
            allNotifications.ForEach(arg => OnDataChanged(arg));
        }
        #endregion

        /// <summary>
        /// Get a data state given a desired page index
        /// </summary>
        /// <param name="pageIndex">Desired Page</param>
        /// <returns>State of the data</returns>
        public BitElementState GetState(int pageIndex)
        {
            // Default is returned only when no slice on this page is Dirty or InSync.
            BitElementState state = BitElementState.Default;
            AssertAccess(AccessLevel.TargetRead);

            lock (AccessControl)
            {
                // Dirty takes priority over InSync: one dirty slice makes the whole field Dirty
                // for that page.
                if (Slices.Any(s => s.GetState(pageIndex) == BitElementState.Dirty))
                {
                    state = BitElementState.Dirty;
                }
                else if (Slices.Any(s => s.GetState(pageIndex) == BitElementState.InSync))
                {
                    state = BitElementState.InSync;
                }
            }
            return state;
        }

        #region IPagedBitElement Members
        /// <summary>
        /// Gets a BigInteger for a given page index
        /// </summary>
        /// <param name="pageIndex">Index of the desired page</param>
        /// <param name="level">Data Level</param>
        /// <returns>BigInteger with the data</returns>
        BigInteger IPagedBitElement.GetData(int pageIndex, DeviceDataLevel level)
        {
            // Same as the typed GetData but returns the raw assembled bits with no conversion and
            // no validation.
            AssertAccess(AccessLevel.TargetRead);
            lock (AccessControl)
            {
                return DoGetData(pageIndex, level);
            }
        }

        /// <summary>
        /// Sets data in the given bit field using a BigInteger and a Page Index
        /// </summary>
        /// <param name="pageIndex">Desired Page Index</param>
        /// <param name="data">BigInteger data</param>
        void IPagedBitElement.SetData(int pageIndex, BigInteger data)
        {
            // Raw writes skip converter validation; only the access check and the slice update
            // apply.
            bool dirty;
            AssertAccess(AccessLevel.TargetWrite);
            lock (AccessControl)
            {
                dirty = DoSetData(pageIndex, data);
            }

            if (dirty)
            {
                OnDataChanged(new IndexedDeviceDataChangedEventArgs(pageIndex, DeviceDataLevel.Pending));
            }
        }
        #endregion

        /// <summary>
        /// Gets the data for the Current Page
        /// </summary>
        /// <param name="level">DataLevel as Required.</param>
        /// <returns>Requested data</returns>
        protected override BigInteger DoGetData(DeviceDataLevel level)
        {
            // Base-class reads and writes are routed to whichever page is active at the time of
            // the call.
            return DoGetData(pageGroup.ActivePageIndex, level);
        }

        /// <summary>
        /// Sets data on the Current Page
        /// </summary>
        /// <param name="newData">New Data (as a BigInteger) to be set</param>
        /// <returns>True if data was set, false otherwise</returns>
        protected override bool DoSetData(BigInteger newData)
        {
            return DoSetData(pageGroup.ActivePageIndex, newData);
        }

        /// <summary>
        /// Gets a TData instance for the desired level
        /// </summary>
        /// <param name="level">DataLevel to which to transform the current register value</param>
        protected override object DoGetDataObject(DeviceDataLevel level)
        {
            // Returns the converted TData boxed as an object, not the raw BigInteger.
            return GetData(pageGroup.ActivePageIndex, level);
        }

        /// <summary>
        /// Gets the Validator object for current data type
        /// </summary>
        /// <returns>Validator</returns>
        protected override IValidator DoGetValidator()
        {
            return bitConverter;
        }

        /// <summary>
        /// Get data for provided Page Index and Data Level
        /// </summary>
        /// <param name="pageIndex">Page Index</param>
        /// <param name="level">Data Level</param>
        /// <returns>Data (as a BigInteger) for provided Page Index and Data Level</returns>
        private BigInteger DoGetData(int pageIndex, DeviceDataLevel level)
        {
            // Starts at zero and lets each slice insert its bits in turn, so bits no slice covers
            // stay zero.
            BigInteger data = BigInteger.Zero;
            // Each slice merges its bits into the accumulated value for the given page and level,
            // so slice order only matters where slices overlap.
            Slices.ForEach(s => data = s.InsertSliceData(pageIndex, level, data));

            return data;
        }

        /// <summary>
        /// Set data for all individual page groups contained within this bit field
        /// </summary>
        /// <param name="pageIndex">Page Index</param>
        /// <param name="newData">New Data (as a BigInteger) to be set</param>
        /// <returns>True if data was set, false otherwise</returns>
        private bool DoSetData(int pageIndex, BigInteger newData)
        {
            // Every slice is given the new data; a single changed slice makes the whole write
            // count as changed.
            bool dataChanged = false;

            // The non-short-circuit | is deliberate: with || a slice would be skipped once an
            // earlier one had changed.
            Slices.ForEach(s => dataChanged = s.ApplyNewSourceData(pageIndex, newData) | dataChanged);

            return dataChanged;
        }
    }
}
