/*
 * Keeps a paged register in two stores. activeDataStore holds the full value for the active page,
 * and pagedDataStore holds each page's copy of the bits under PagedSectionMask. Reads for another
 * page merge the active value with that page's masked bits. Writes to another page update that
 * page's copy and the shared unmasked bits. Page switches go through AssertActivePageIndex, which
 * also moves the last-operation record.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    public sealed class MockPagedRegister : RegisterBase<IBitSlice>, IPagedRegister
    {
        private readonly PagedDeviceDataStore pagedDataStore;
        private readonly IDeviceDataStore activeDataStore;
        /// <summary>
        /// Last operation per page; the active page's entry can lag LastOperation until
        /// AssertActivePageIndex saves it.
        /// </summary>
        private BitOperation[] pagedOperationHistory;
        /// <summary>
        /// Held weakly, so PageGroup returns null once the group is collected.
        /// </summary>
        private readonly System.WeakReference pageGroup = new System.WeakReference(null);

        public MockPagedRegister(string uniqueId, string name, int width, int address, BigInteger defaultData, PageGroup pageGroup, BigInteger pageMask)
            : base(uniqueId, name, width, address)
        {
            // Keeps bits width-1..0 only; with width 8, 0x1FF becomes 0xFF.
            defaultData = defaultData.GetBits(width - 1, 0);
            activeDataStore = new DeviceDataStore(defaultData);
            pagedDataStore = new PagedDeviceDataStore(defaultData);
            pagedDataStore.ApplyPageCount(pageGroup.PageCount);
            pagedOperationHistory = new BitOperation[pageGroup.PageCount];
            pagedOperationHistory.Fill(BitOperation.None, 0);
            pagedDataStore.ApplyMask(pageMask);
            // Uses the parameter, because the weak field is set only on the next line.
            AssertActivePageIndex(pageGroup);
            this.pageGroup.Target = pageGroup;
        }

        public override BitElementState State
        {
            get
            {
                return activeDataStore.State;
            }
        }

        public BigInteger PagedSectionMask
        {
            get
            {
                return pagedDataStore.Mask;
            }
        }

        public PageGroup PageGroup
        {
            get { return pageGroup.Target as PageGroup; }
        }

        public static MockPagedRegister ConstructMockCopy(IPagedRegister paged)
        {
            // The copy starts from the source's Default-level data, not from its pending or active
            // values.
            return new MockPagedRegister(paged.UniqueId, paged.Name, paged.Width, paged.Address, paged.GetData(DeviceDataLevel.Default), paged.PageGroup, paged.PagedSectionMask);
        }

        public BitElementState GetState(int pageIndex)
        {
            return pagedDataStore.GetState(pageIndex);
        }

        public BigInteger GetData(int pageIndex, DeviceDataLevel level)
        {
            var returnData = activeDataStore.GetData(level);
            // For the active page, activeDataStore already holds the full value. For another page,
            // the masked bits come from that page's copy and the rest from the active value.
            if (!pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                returnData = returnData.SetBits(pagedDataStore.Mask, pagedDataStore.GetData(pageIndex, level));
            }
            return returnData;
        }

        public bool SetData(int pageIndex, BigInteger data)
        {
            var changeNotifier = new BitSliceChangeNotifier(Slices.OfType<IPagedBitSlice>(),
                pageIndex);
            var changed = pagedDataStore.SetData(pageIndex, DeviceDataLevel.Pending, Width, data);
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                changed = activeDataStore.SetData(DeviceDataLevel.Pending, Width, data) | changed;
            }
            else
            {
                // Only bits outside the mask are shared by all pages, so only those bits of data
                // go into the active value; the masked bits stay in the page copy.
                var nonmask = ~pagedDataStore.Mask;
                var nonMaskedData = activeDataStore.GetData(DeviceDataLevel.Pending);
                nonMaskedData = nonMaskedData.SetBits(nonmask, data);
                changed = activeDataStore.SetData(DeviceDataLevel.Pending, Width, nonMaskedData) | changed;
            }
            // A direct write resets this page's last operation to None, and a change to that
            // record also counts as a change.
            var operationChanged = SetLastOperation(pageIndex, BitOperation.None);
            if (changed | operationChanged)
            {
                var args = new DeviceTargetDataChangedEventArgs(changed, operationChanged, pageIndex, DeviceDataLevel.Pending);
                changeNotifier.NotifyDataChanges(args);
                OnDataChanged(args);
            }
            return changed | operationChanged;
        }

        public bool SetSliceDataBits(int pageIndex, int highPosition, int lowPosition, BigInteger sliceData)
        {
            throw new System.NotSupportedException("The Mock Paged Register does not support Slices");
        }

        public void AssertActivePageIndex(PageGroup pageGroup)
        {
            // The outgoing page's LastOperation is saved before the index moves; otherwise it
            // would be recorded against the new page.
            pagedOperationHistory[pagedDataStore.ActivePageIndex] = LastOperation;
            pagedDataStore.ActivePageIndex = pageGroup.ActivePageIndex;
            // Both the Pending and Active levels are brought in line with activeDataStore for the
            // new page, and then that page's last operation is restored.
            pagedDataStore.AssertActiveData(DeviceDataLevel.Pending, Width, activeDataStore);
            pagedDataStore.AssertActiveData(DeviceDataLevel.Active, Width, activeDataStore);
            SetLastOperation(pagedOperationHistory[pagedDataStore.ActivePageIndex]);
        }

        public void CopyPageData(PageGroup pageGroup, int sourceIndex, IEnumerable<int> destinationIndexCollection)
        {
            throw new System.NotSupportedException("This is a Mock Paged Register it does not support copy");
        }

        public override void AddSlice(IBitSlice bitSlice)
        {
            throw new System.NotSupportedException("This is a Mock Paged Register it does not support slices");
        }

        public BitOperation GetLastOperation(int pageIndex)
        {
            // The active page is read from the live LastOperation, because its history entry can
            // be stale.
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                return LastOperation;
            }
            return pagedOperationHistory[pageIndex];
        }

        protected sealed override BigInteger DoGetData(DeviceDataLevel level)
        {
            return activeDataStore.GetData(level);
        }

        protected sealed override bool DoSetData(DeviceDataLevel level, BigInteger newData)
        {
            return DoSetData(pagedDataStore.ActivePageIndex, level, newData);
        }

        private bool SetLastOperation(int pageIndex, BitOperation operation)
        {
            // Reports a change only when the stored operation differs; the base record follows
            // only for the active page.
            var changed = !(pagedOperationHistory[pageIndex] == operation);
            pagedOperationHistory[pageIndex] = operation;
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                SetLastOperation(operation);
            }
            return changed;
        }

        private bool DoSetData(int pageIndex, DeviceDataLevel level, BigInteger newData)
        {
            var dataChanged = false;
            // activeDataStore is written only for the active page, while the page copy is always
            // written; a change in either store makes the result true.
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                dataChanged = activeDataStore.SetData(level, Width, newData);
            }
            dataChanged = pagedDataStore.SetData(pageIndex, level, Width, newData) | dataChanged;
            return dataChanged;
        }
    }
}
