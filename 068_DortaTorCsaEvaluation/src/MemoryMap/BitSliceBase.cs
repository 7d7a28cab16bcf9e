using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents a <see cref="BitSliceBase{TBitSource,TBitTarget}"/> base object.
    /// </summary>
    /// <typeparam name="TBitSource">The type of the source bit element.</typeparam>
    /// <typeparam name="TBitTarget">The type of the target bit element.</typeparam>
    public abstract class BitSliceBase<TBitSource, TBitTarget> : IBitSlice
        where TBitSource : IBitSource
        where TBitTarget : IBitTarget
    {
        /// <summary>
        /// The source binding places the slice inside its owning element and is used by Name,
        /// ApplyNewSourceData and InsertSliceData. The target binding places it inside the
        /// operation target and is used by ProcessBitSideEffects. The two low bit positions may
        /// differ.
        /// </summary>
        private readonly IBitBinding<TBitSource> sourceBinding;
        private readonly IBitBinding<TBitTarget> targetBinding;
        private readonly int width;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitSliceBase{TBitSource,TBitTarget}"/> class.
        /// </summary>
        /// <param name="width">The slice bit width.</param>
        /// <param name="source">The bit slice source.</param>
        /// <param name="sourceLowBitPosition">The bit slice source low bit position.</param>
        /// <param name="target">The bit slice target.</param>
        /// <param name="targetLowBitPosition">The bit slice target low bit position.</param>
        protected BitSliceBase(int width, TBitSource source, int sourceLowBitPosition, TBitTarget target, int targetLowBitPosition)
        {
            // Width must be at least 1, because every bit range below runs from low to low + width
            // - 1.
            ExceptionHelpers.AssertParameterGreaterThan(width, 0, "width");

            this.width = width;
            this.sourceBinding = new BitBinding<TBitSource>(source, sourceLowBitPosition);
            this.targetBinding = new BitBinding<TBitTarget>(target, targetLowBitPosition);
        }

        /// <summary>
        /// Occurs when the current bit field data was changed.
        /// </summary>
        public event EventHandler<DeviceDataChangedEventArgs> DataChanged;

        /// <summary>
        /// Gets the current state of the bit element.
        /// </summary>
        public abstract BitElementState State { get; }

        /// <summary>
        /// Gets the slice's source binding.
        /// </summary>
        IBitBinding<IBitSource> IBitSlice.SourceBinding => (IBitBinding<IBitSource>)this.sourceBinding;

        /// <summary>
        /// Gets the slice's target binding.
        /// </summary>
        IBitBinding<IBitTarget> IBitSlice.TargetBinding => (IBitBinding<IBitTarget>)this.targetBinding;

        /// <summary>
        /// Gets the source binding.
        /// </summary>
        /// <value>The source binding.</value>
        public IBitBinding<TBitSource> SourceBinding => this.sourceBinding;

        /// <summary>
        /// Gets the target binding.
        /// </summary>
        /// <value>The target binding.</value>
        public IBitBinding<TBitTarget> TargetBinding => this.targetBinding;

        /// <summary>
        /// Gets the slice's source access mode.
        /// </summary>
        public BitAccessMode AccessMode => this.sourceBinding.Element.AccessMode;

        /// <summary>
        /// Gets the bit slice's side effects.
        /// </summary>
        /// <value>The bit slice's side effects.</value>
        public BitSideEffect SideEffects => this.sourceBinding.Element.SideEffects;

        /// <summary>
        /// Gets the bit slice name.
        /// </summary>
        /// <value>The name.</value>
        public string Name => this.width == this.sourceBinding.Element.Width ? this.sourceBinding.Element.Name : (this.width > 1 ? "{0}[{1} : {2}]".FormatInvariant(this.sourceBinding.Element.Name, this.sourceBinding.LowBitPosition + this.width - 1, this.sourceBinding.LowBitPosition) : "{0}[{1}]".FormatInvariant(this.sourceBinding.Element.Name, this.sourceBinding.LowBitPosition));

        /// <summary>
        /// Gets the bit element width.
        /// </summary>
        /// <value>The bit element width.</value>
        public int Width => this.width;

        /// <summary>
        /// Gets or sets the slice's data as it would be stored in the software (cache) level.
        /// </summary>
        /// <value>The slice's data.</value>
        public BigInteger Data
        {
            // Reads the software level only; GetData returns the cache or default level.
            get => this.DoGetData(DeviceDataLevel.SoftwareData);

            set
            {
                // When the stored slice data is unchanged, no event is raised at any level.
                if (!this.DoSetData(value))
                {
                    return;
                }

                // The owning source element is notified before this slice's own DataChanged
                // listeners.
                var e = new DeviceDataChangedEventArgs(DeviceDataLevel.SoftwareData);
                this.SourceBinding.Element.NotifySliceDataChanged(e);
                this.OnDataChanged(e);
            }
        }

        /// <summary>
        /// Notifies that a slice's parent data was changed, triggering the DataChanged event.
        /// </summary>
        /// <param name="e">The <see cref="DeviceDataChangedEventArgs"/> instance containing the event data.</param>
        public void NotifySliceDataChanged(DeviceDataChangedEventArgs e)
        {
            this.OnDataChanged(e);
        }

        /// <summary>
        /// Updates the slice software data given the new complete source software data.
        /// </summary>
        /// <param name="sourceData">The new complete source software data.</param>
        /// <returns><c>true</c>, if a data change was detected; otherwise, <c>false</c>.</returns>
        public bool ApplyNewSourceData(BigInteger sourceData)
        {
            // Extracts this slice's bits from the whole source value. For example, low position 2,
            // width 3 and source 0b1011100 give bits 4..2, which is 0b111.
            var modified = this.DoSetData(sourceData.GetBits(this.sourceBinding.LowBitPosition + this.width - 1, this.sourceBinding.LowBitPosition));

            if (modified)
            {
                // Only this slice's listeners are raised here. Unlike the Data setter, the source
                // element is not notified.
                this.OnDataChanged(new DeviceDataChangedEventArgs(DeviceDataLevel.SoftwareData));
            }

            return modified;
        }

        /// <summary>
        /// Inserts the slice data between the slice's low and high bit positions of the given value.
        /// Only slice bit positions are changed, the remainder bits are preserved.
        /// </summary>
        /// <param name="level">Specifies the slice's data level that will be used when inserting into the given source data.</param>
        /// <param name="sourceData">The source data.</param>
        /// <returns>The source data with the inserted slice data.</returns>
        public BigInteger InsertSliceData(DeviceDataLevel level, BigInteger sourceData)
        {
            var sliceData = this.DoGetData(level);
            // Only bits low..low + width - 1 are replaced. For example, low 4, width 4 and slice
            // data 0xA inserted into 0x1234 give 0x12A4.
            return sourceData.SetBits(this.sourceBinding.LowBitPosition + this.width - 1, this.sourceBinding.LowBitPosition, sliceData);
        }

        /// <summary>
        /// Processes the slice side effects if any are configured.
        /// </summary>
        /// <param name="pendingTargetData">The known target pending data (before actually applying the default operation).</param>
        /// <param name="operation">The write operation being performed.</param>
        /// <param name="expectedTargetData">New target data, as a result of the side effect operation.</param>
        /// <returns><c>true</c>, if a side effect was actually processed; otherwise, <c>false</c>.</returns>
        public bool ProcessBitSideEffects(BigInteger pendingTargetData, BitOperation operation, out BigInteger expectedTargetData)
        {
            if (this.SideEffects.CanProcessSideEffects(operation))
            {
                // Side effects use the target binding's bit position, not the source binding's.
                var pendingData = pendingTargetData.GetBits(this.TargetBinding.LowBitPosition + this.Width - 1, this.TargetBinding.LowBitPosition);
                BigInteger expectedData;

                // Side effects receive the slice's cache data together with the pending write
                // value for the same bits.
                var hasSideEffects = this.SideEffects.ProcessSideEffects(
                    operation,
                    this.GetData(DeviceDataLevel.Cache),
                    pendingData,
                    this.Width,
                    out expectedData);

                // The software level takes the side effect result only when it currently equals
                // the value being written. A differing software value is left as it is.
                if (this.GetData(DeviceDataLevel.SoftwareData) == pendingData)
                {
                    this.DoSetData(expectedData);
                }

                // expectedTargetData is always rebuilt from expectedData here, even when
                // ProcessSideEffects reports no side effect.
                expectedTargetData = pendingTargetData.SetBits(this.TargetBinding.LowBitPosition + this.Width - 1, this.TargetBinding.LowBitPosition, expectedData);
                return hasSideEffects;
            }
            else
            {
                // With no side effect configured for this operation, the target data passes
                // through unchanged.
                expectedTargetData = pendingTargetData;
                return false;
            }
        }

        /// <summary>
        /// Gets the slice data from the specified device data level.
        /// </summary>
        /// <param name="level">Specifies the level of data that is going to be extracted from.</param>
        /// <returns>The slice data at the specified data level.</returns>
        public BigInteger GetData(DeviceDataLevel level) => this.DoGetData(level);

        /// <summary>
        /// Notifies that this bit element's data changed by raising the <see cref="DataChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DeviceDataChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDataChanged(DeviceDataChangedEventArgs e) => e.Raise(this, ref this.DataChanged);

        /// <summary>
        /// Gets the slice data, at the given device data level.
        /// </summary>
        /// <param name="level">The device data level.</param>
        /// <returns>The stored cached data.</returns>
        protected abstract BigInteger DoGetData(DeviceDataLevel level);

        /// <summary>
        /// Performs the set data operation.
        /// </summary>
        /// <param name="newData">The new data.</param>
        /// <returns>True if the internal slice storage was changed.</returns>
        protected abstract bool DoSetData(BigInteger newData);
    }
}
