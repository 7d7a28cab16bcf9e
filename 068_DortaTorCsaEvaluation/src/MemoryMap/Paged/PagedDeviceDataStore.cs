using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Paged Device Data Store represents a Data Store that is aware
    /// of each Page in a contiguous range.
    /// </summary>
    public class PagedDeviceDataStore : IDeviceDataStore
    {
        /// <summary>
        /// One store per page; index 0 always exists, and its Default data seeds any pages added
        /// later.
        /// </summary>
        private readonly List<IDeviceDataStore> pagedStores = new List<IDeviceDataStore>();

        /// <summary>
        /// Starts at page 0, and the setter does no range check: an index at or beyond PageCount
        /// fails on the next list access.
        /// </summary>
        private int activePageIndex;

        /// <summary>
        /// Marks which register bits are paged; it starts empty, so no bits are stored per page
        /// until mask bits are added.
        /// </summary>
        private BigInteger mask = BigInteger.Zero;

        /// <summary>
        /// Initializes a new instance of the PagedDeviceDataStore class.
        /// </summary>
        /// <param name="defaultData">Default Data value</param>
        public PagedDeviceDataStore(BigInteger defaultData)
        {
            pagedStores.Add(new DeviceDataStore(defaultData));
        }

        /// <summary>
        /// Gets the number of pages the parent register can access
        /// </summary>
        public int PageCount
        {
            get { return pagedStores.Count; }
        }

        /// <summary>
        /// Gets and Sets the Active Page Index
        /// </summary>
        public int ActivePageIndex
        {
            get { return activePageIndex; }
            set { activePageIndex = value; }
        }

        /// <summary>
        /// Gets the state of the current page
        /// </summary>
        public BitElementState State
        {
            // Reports only the active page's state, not a combined state across pages.
            get { return pagedStores[activePageIndex].State; }
        }

        /// <summary>
        /// Gets the mask information for the register
        /// </summary>
        public BigInteger Mask
        {
            get { return mask; }
        }

        /// <summary>
        /// Gets the state of a given page
        /// </summary>
        /// <param name="pageIndex">Paged Index</param>
        /// <returns>State of the requested page</returns>
        public BitElementState GetState(int pageIndex)
        {
            return pagedStores[pageIndex].State;
        }

        /// <summary>
        /// Gets data from the current page at a given Data Level 
        /// </summary>
        /// <param name="level">DataLevel requested</param>
        /// <returns>Data(up to 128 bits, as a BigInteger)</returns>
        public BigInteger GetData(DeviceDataLevel level)
        {
            return pagedStores[activePageIndex].GetData(level);
        }

        /// <summary>
        /// Gets data from a given page at a specific Data Level
        /// </summary>
        /// <param name="pageIndex">Data Page</param>
        /// <param name="level">Data Level</param>
        /// <returns>Data(up to 128 bits, as a BigInteger)</returns>
        public BigInteger GetData(int pageIndex, DeviceDataLevel level)
        {
            return pagedStores[pageIndex].GetData(level);
        }

        /// <summary>
        /// Sets data on the current page
        /// </summary>
        /// <param name="level">Data Level Required</param>
        /// <param name="width">Valid data width</param>
        /// <param name="newData">Data (up to 128 bits, as a BigInteger) to be set</param>
        public bool SetData(DeviceDataLevel level, int width, BigInteger newData)
        {
            // Only masked bits are stored per page; bits outside the mask are passed as zero.
            return pagedStores[activePageIndex].SetData(level, width, newData.GetBits(mask));
        }

        /// <summary>
        /// Sets data on a given page at the specific Data Level
        /// </summary>
        /// <param name="pageIndex">Page Index</param>
        /// <param name="level">Data Level</param>
        /// <param name="width">Valid data width</param>
        /// <param name="newData">Data (up to 128 bits, as a BigInteger) to be set</param>
        public bool SetData(int pageIndex, DeviceDataLevel level, int width, BigInteger newData)
        {
            // Same masking as the active-page overload, so unpaged bits never vary between pages.
            return pagedStores[pageIndex].SetData(level, width, newData.GetBits(mask));
        }

        /// <summary>
        /// Assert that the active page for this register is the provided active page
        /// </summary>
        /// <param name="level">Data Level</param>
        /// <param name="width">Valid data width</param>
        /// <param name="activeStore">Active Data Store</param>
        /// <returns>True if the data store's active page is changed by this method, false otherwise</returns>
        public bool AssertActiveData(DeviceDataLevel level, int width, IDeviceDataStore activeStore)
        {
            // The active page's bits are copied into the shared store only inside the mask; bits
            // outside the mask are left as the shared store holds them.
            var activeData = pagedStores[activePageIndex].GetData(level);
            // For example, with mask 0x0F, shared data 0xA3 and active page data 0x05, the result
            // is 0xA5.
            var incomingActive = activeStore.GetData(level).SetBits(mask, activeData);

            return activeStore.SetData(level, width, incomingActive);
        }

        /// <summary>
        /// Applies a given page count by adding any additional pages to the 
        /// paged data store.
        /// </summary>
        /// <param name="pageCount">Page Count to apply</param>
        public void ApplyPageCount(int pageCount)
        {
            // Only adds pages and never removes any; a smaller count leaves the store unchanged.
            for (int idx = pagedStores.Count; idx < pageCount; idx++)
            {
                // New pages take page 0's Default value as their own default.
                pagedStores.Add(
                    new DeviceDataStore(pagedStores[0].GetData(DeviceDataLevel.Default)));
            }
        }

        /// <summary>
        /// Adds a range of bits to the overall mask of the data store
        /// </summary>
        /// <param name="highBitPosition">Starting Bit Position</param>
        /// <param name="lowBitPosition">Ending Bit Position</param>
        public void AddMaskBits(int highBitPosition, int lowBitPosition)
        {
            // Accumulates: each call sets bits high down to low inclusive on top of the existing
            // mask, so for example 7,4 and then 1,0 gives 0xF3.
            mask = mask.AssertBits(highBitPosition, lowBitPosition);
        }

        /// <summary>
        /// Applies a given mask forced to apply
        /// </summary>
        /// <param name="mask">Mask to apply to the data store.</param>
        public void ApplyMask(BigInteger mask)
        {
            // Replaces the whole mask, discarding any bits added through AddMaskBits.
            this.mask = mask;
        }
    }
}
