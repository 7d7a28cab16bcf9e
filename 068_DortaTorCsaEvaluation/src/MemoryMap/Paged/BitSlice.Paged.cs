/*
 * Ties a run of Width bits of a paged bitfield (the source) to bit positions of a paged register
 * (the target). Reads and writes always go through the target register on a chosen page: bits from
 * TargetBinding.LowBitPosition up to LowBitPosition + Width - 1. The overloads without a page
 * argument use the source bitfield's PageGroup.ActivePageIndex. A write that the register reports
 * as changed raises DataChanged with the Current level, and SetData also notifies the source
 * bitfield.
 */
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// An instance of a <see cref="IBitSlice"/> implementation for paged memory maps.
    /// </summary>
    public sealed class PagedBitSlice : BitSliceBase<IPagedBitField, IPagedRegister>, IPagedBitSlice
    {
        #region Constructors

        public PagedBitSlice(int width, Paged.IPagedBitField source, int sourceLowBitPosition, IPagedRegister target, int targetLowBitPosition)
            : base(width, source, sourceLowBitPosition, target, targetLowBitPosition)
        {
            // The slice is only registered with the source and the target after the base
            // constructor has stored both bindings.
            source.AddSlice(this);
            target.AddSlice(this);
        }      

        public PageGroup PageGroup
        {
            get { return SourceBinding.Element.PageGroup; }
        }

        public override BitElementState State
        {
            get { return this.GetState(this.SourceBinding.Element.PageGroup.ActivePageIndex); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Current is compared with Cached first. If they differ, the state is Dirty. If they
        /// match, it is Valid only when Current also equals Hardware, and otherwise NotValid.
        /// </summary>
        public BitElementState GetState(int pageIndex)
        {
            BitElementState sliceState = BitElementState.NotValid;
            BigInteger sliceCurrentData = this.GetData(pageIndex, DeviceDataLevel.Current);
            BigInteger sliceCachedData = this.GetData(pageIndex, DeviceDataLevel.Cached);

            if (sliceCurrentData.Equals(sliceCachedData))
            {
                BigInteger sliceHardwareData = this.GetData(pageIndex, DeviceDataLevel.Hardware);

                sliceState = sliceCurrentData.Equals(sliceHardwareData)
                                 ? BitElementState.Valid
                                 : BitElementState.NotValid;
            }
            else
            {
                sliceState = BitElementState.Dirty;
            }
            
            return sliceState;
        }

        public BigInteger GetData(int pageIndex, DeviceDataLevel level)
        {
            // The end bit is inclusive. For example, low position 4 and width 3 give bits 6 to 4.
            int endBit = TargetBinding.LowBitPosition + this.Width - 1;

            return TargetBinding.Element.GetData(pageIndex, level).GetBits(endBit, TargetBinding.LowBitPosition);
        }

        public void SetData(int pageIndex, BigInteger data)
        {
            // Notifications are raised only when the target register reports that the write
            // changed its data.
            if (this.DoSetData(pageIndex, data))
            {
                DeviceDataChangedEventArgs args =
                    new DeviceDataChangedEventArgs(
                        new[] { DeviceDataLevel.Current });
                this.SourceBinding.Element.NotifySliceDataChanged(args);
                this.OnDataChanged(args);
            }
        }

        public BigInteger InsertSliceData(int pageIndex, DeviceDataLevel level, BigInteger sourceData)
        {
            // Get the current data at the target. 
            BigInteger targetData = this.GetData(pageIndex, level);

            // Source positions are used here, while GetData reads at target positions.
            int endBit = this.SourceBinding.LowBitPosition + this.Width - 1;

            // Insert the requested source data bits into the desired target data. 
            return sourceData.SetBits(endBit, this.SourceBinding.LowBitPosition, targetData);
        }

        /// <summary>
        /// Takes the full bitfield value and keeps only this slice's bits. Unlike SetData, it does
        /// not call NotifySliceDataChanged on the source bitfield.
        /// </summary>
        public bool ApplyNewSourceData(int pageIndex, BigInteger sourceData)
        {
            int endBit = this.SourceBinding.LowBitPosition + this.Width - 1;

            // Extract the data bits from source that apply to this slice.
            BigInteger sliceData = sourceData.GetBits(endBit, this.SourceBinding.LowBitPosition);

            bool doSetData = DoSetData(pageIndex, sliceData);

            if (doSetData)
            {
                this.OnDataChanged(new DeviceDataChangedEventArgs(new[] { DeviceDataLevel.Current }));
            }

            return doSetData;
        }

        protected override BigInteger DoGetData(DeviceDataLevel level)
        {
            return this.GetData(this.SourceBinding.Element.PageGroup.ActivePageIndex, level);
        }

        protected override bool DoSetData(BigInteger newData)
        {
            return DoSetData(this.SourceBinding.Element.PageGroup.ActivePageIndex, newData);
        }

        /// <summary>
        /// Returns the target register's result, which the callers use to decide whether to raise
        /// change notifications.
        /// </summary>
        private bool DoSetData(int pageIndex, BigInteger newData)
        {
            return TargetBinding.Element.SetSliceDataBits(pageIndex, TargetBinding.LowBitPosition + this.Width - 1,TargetBinding.LowBitPosition, newData);
        }
        #endregion

    }
}
