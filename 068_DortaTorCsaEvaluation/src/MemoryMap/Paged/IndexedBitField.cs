/*
 * Presents one page of a paged bit field as an ordinary IBitField. Data, state and level reads go
 * to the wrapped field with the base class's Index. Width, access mode, side effects, slices and
 * groups come from the shared field unchanged.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    public class IndexedBitField<TData> : IndexedDeviceParameter<TData>, IBitField
        where TData : IEquatable<TData>
    {
        private readonly IPagedBitField bitField;

        /// <summary>
        /// Binds to page 0.
        /// </summary>
        public IndexedBitField(PagedBitField<TData> bitField)
            : this(bitField, 0)
        {
        }

        public IndexedBitField(PagedBitField<TData> bitField, int pageIndex)
            : base(bitField, pageIndex)
        {
            this.bitField = bitField;
        }

        public BigInteger Data
        {
            get
            {
                // Reads return the Pending level; GetData reads any other level.
                return bitField.GetData(Index, DeviceDataLevel.Pending);
            }
            // Writes reach only this page, through the wrapped field's SetData.
            set { bitField.SetData(Index, value); }
        }

        public int Width => bitField.Width;

        public BitAccessMode AccessMode => bitField.AccessMode;

        public BitSideEffect SideEffects => bitField.SideEffects;

        public BitElementState State => bitField.GetState(Index);

        public IEnumerable<IBitSlice> Slices => bitField.Slices;

        public List<string> FunctionalGroups => bitField.FunctionalGroups;

        public void NotifySliceDataChanged(DeviceDataChangedEventArgs e)
        {
            bitField.NotifySliceDataChanged(e);
        }

        public BigInteger GetData(DeviceDataLevel level)
        {
            return bitField.GetData(Index, level);
        }
    }
}
