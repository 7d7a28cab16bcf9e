using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Paged Register that can contain paged supporting bit fields.
    /// </summary>
    public sealed class PagedRegister : RegisterBase<IBitSlice>, IPagedRegister
    {
        /// <summary>
        /// Holds the masked, per-page bits for every page.
        /// </summary>
        private readonly PagedDeviceDataStore pagedDataStore;

        /// <summary>
        /// Holds the full register value as seen on the active page; both stores are kept
        /// consistent on every write.
        /// </summary>
        private readonly IDeviceDataStore activeDataStore;

        /// <summary>
        /// Null until a paged slice is added, so operation-history methods fail on a register with
        /// no paged slice.
        /// </summary>
        private BitOperation[] pagedOperationHistory;

        #region Public

        /// <summary>
        /// Initializes a new instance of the PagedRegister class.
        /// </summary>
        /// <param name="uniqueId">The Device-Defined Unique Identifier</param>
        /// <param name="name">User Friendly Name of the Function Element</param>
        /// <param name="width">Total Width of the Register element</param>
        /// <param name="address">Register Address</param>
        /// <param name="defaultData">Factory Default (POR) Data for the Register</param>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow",
            MessageId = "width-1", Justification = "width - 1 has already been verified.")]
        public PagedRegister(
            string uniqueId, string name, int width, int address, BigInteger defaultData)
            : base(uniqueId, name, width, address)
        {
            // Trims the default to the register width before seeding both stores; for example,
            // width 8 keeps the low 8 bits.
            defaultData = defaultData.GetBits(width - 1, 0);
            activeDataStore = new DeviceDataStore(defaultData);
            pagedDataStore = new PagedDeviceDataStore(defaultData);
        }

        /// <summary>
        /// Initializes a new instance of the PagedRegister class.
        /// </summary>
        /// <param name="uniqueId">The Device-Defined Unique Identifier</param>
        /// <param name="name">User Friendly Name of the Function Element</param>
        /// <param name="width">Total Width of the Register element</param>
        /// <param name="address">Register Address</param>
        /// <param name="defaultData">Factory Default (POR) Data for the Register</param>
        /// <param name="description">Description of Register</param>
        /// <param name="documentation">Document of Paged Register</param>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow",
            MessageId = "width-1", Justification = "width - 1 has already been verified.")]
        public PagedRegister(string uniqueId, string name, int width, int address,
            BigInteger defaultData, string description = "", string documentation = "")
            : base(uniqueId, name, width, address, description)
        {
            defaultData = defaultData.GetBits(width - 1, 0);
            activeDataStore = new DeviceDataStore(defaultData);
            pagedDataStore = new PagedDeviceDataStore(defaultData);
            Documentation = documentation;
        }

        /// <summary>
        /// Gets the Active Register Data Store State
        /// </summary>
        public override BitElementState State
        {
            get { return activeDataStore.State; }
        }

        /// <summary>
        /// Gets the mask for the contiguous paged data store
        /// </summary>
        public BigInteger PagedSectionMask
        {
            get { return pagedDataStore.Mask; }
        }

        /// <summary>
        /// Gets the Page Group associated with this register
        /// </summary>
        public PageGroup PageGroup { get; private set; }

        /// <summary>
        /// Paged Register's documentation.
        /// </summary>
        public string Documentation { get; set; }

        /// <summary>
        /// Gets the State for the given page index
        /// </summary>
        /// <param name="pageIndex">Target Page</param>
        /// <returns>State for the Target Page</returns>
        public BitElementState GetState(int pageIndex)
        {
            return pagedDataStore.GetState(pageIndex);
        }

        /// <summary>
        /// Gets the data for the given page of the register and Data Level
        /// </summary>
        /// <param name="pageIndex">Target Page Index</param>
        /// <param name="level">Desired Data Level</param>
        /// <returns>Data (up to 128 bits, represented as a BigInteger)</returns>
        public BigInteger GetData(int pageIndex, DeviceDataLevel level)
        {
            // The shared store supplies the unpaged bits for every page; only masked bits are
            // taken from the requested page.
            BigInteger activeData = activeDataStore.GetData(level);

            // The active page's masked bits already live in the shared store, so the paged store
            // is read only for other pages.
            if (!pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                activeData = activeData.SetBits(
                    pagedDataStore.Mask, pagedDataStore.GetData(pageIndex, level));
            }

            return activeData;
        }

        /// <summary>
        /// Sets the data for the given page
        /// </summary>
        /// <param name="pageIndex">Target Page Index</param>
        /// <param name="data">Data (up to 128 bits, represented as a BigInteger) to be set</param>
        /// <returns>True if the data was set (regardless of priority), false otherwise</returns>
        public bool SetData(int pageIndex, BigInteger data)
        {
            // Created before the writes so the notifier can compare slice values from before and
            // after the change.
            var notifier = new BitSliceChangeNotifier(Slices.OfType<IPagedBitSlice>(), pageIndex);
            // The paged store keeps only the masked bits; the lines below decide how the shared
            // store is updated.
            bool changed = pagedDataStore.SetData(pageIndex, DeviceDataLevel.Pending, Width, data);
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                //Active Page is the same as target Page, assert active data
                changed = activeDataStore.SetData(DeviceDataLevel.Pending, Width, data) || changed;
            }
            else
            {
                //Not on the active page, modify active data only on the mask
                var invertedMask = pagedDataStore.Mask.InvertBits(Width - 1, 0);
                // Writing to an inactive page still updates the unpaged bits, because those bits
                // are common to all pages.
                var activeData = activeDataStore.GetData(DeviceDataLevel.Pending);

                // For example, width 8, mask 0x0F, active 0xA5 and data 0x3C give inverted mask
                // 0xF0 and result 0x35.
                activeData = activeData.SetBits(invertedMask, data);
                // The || keeps earlier changes; the write is on the left so it always runs.
                changed = activeDataStore.SetData(DeviceDataLevel.Pending, Width, activeData) || changed;
            }

            // Any data write resets the page's last operation to None, even when the data did not
            // change.
            var operationChanged = SetLastOperation(pageIndex, BitOperation.None);

            if (changed || operationChanged)
            {
                var resultantEventArgs = new DeviceTargetDataChangedEventArgs(changed, operationChanged, 
                    pageIndex, DeviceDataLevel.Pending);

                // Slice notices are sent before the register's own change notice.
                notifier.NotifyDataChanges(resultantEventArgs);
                OnDataChanged(resultantEventArgs);
            }

            return changed || operationChanged;
        }

        /// <summary>
        /// Set data for a slice
        /// </summary>
        /// <param name="pageIndex">Target Page Index</param>
        /// <param name="highPosition">High Position of the desired target bit slice</param>
        /// <param name="lowPosition">Low Position of the desired target bit slice</param>
        /// <param name="sliceData">Data to be set in the specified slice</param>
        /// <returns>True if data is set successfully, false otherwise</returns>
        public bool SetSliceDataBits(int pageIndex, int highPosition, int lowPosition, BigInteger sliceData)
        {
            //First need to overwrite the page's data
            var totalData = pagedDataStore.GetData(pageIndex, DeviceDataLevel.Pending)
                .SetBits(highPosition, lowPosition, sliceData);

            // On the active page the shared store holds the unpaged bits, so they are merged in to
            // avoid zeroing them in the shared store.
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                //if this is the active page assert active data as well.
                var inversedSliceMask = pagedDataStore.Mask.InvertBits(Width - 1, 0);
                // On an inactive page the unpaged bits stay zero in totalData, and DoSetData
                // writes only to the paged store, which masks them out.
                totalData |= (activeDataStore.GetData(DeviceDataLevel.Pending) & inversedSliceMask);
            }
            var dataChanged = DoSetData(pageIndex, DeviceDataLevel.Pending, totalData);

            var operationChanged = SetLastOperation(pageIndex, BitOperation.None);

            if (dataChanged || operationChanged)
            {
                OnDataChanged(new DeviceTargetDataChangedEventArgs(dataChanged, operationChanged, pageIndex,
                    DeviceDataLevel.Pending));
            }

            return dataChanged || operationChanged;
        }

        /// <summary>
        /// Assert that the active page index for this register is the provided active page
        /// </summary>
        /// <param name="pageGroup">Parent page group for this register</param>
        public void AssertActivePageIndex(PageGroup pageGroup)
        {
            // Created before the page switch so slice changes caused by the switch can be
            // detected.
            var notifier = new BitSliceChangeNotifier(Slices);
            var changed = false;

            // Saves the outgoing page's last operation before switching, because LastOperation is
            // shared across pages.
            pagedOperationHistory[pagedDataStore.ActivePageIndex] = LastOperation;
            // Page index must change before AssertActiveData, which reads the newly active page.
            pagedDataStore.ActivePageIndex = pageGroup.ActivePageIndex;
            changed = pagedDataStore.AssertActiveData(DeviceDataLevel.Pending, Width, activeDataStore);
            // Both Pending and Shadow levels are refreshed from the new page; Shadow is written
            // even when Pending already changed.
            changed = pagedDataStore.AssertActiveData(DeviceDataLevel.Shadow, Width, activeDataStore) || changed;
            // Restores the incoming page's saved last operation.
            changed = SetLastOperation(pagedOperationHistory[pagedDataStore.ActivePageIndex]) || changed;
            if (changed)
            {
                var resultEventArgs = new DeviceDataPageChangedEventArgs();

                notifier.NotifyDataChanges(resultEventArgs);
                OnDataChanged(resultEventArgs);
            }
        }

        /// <summary>
        /// Copies data from one page to other chosen pages
        /// </summary>
        /// <param name="pageGroup">Page Group of the register</param>
        /// <param name="sourceIndex">Source page index</param>
        /// <param name="destinationIndexCollection">destination indices - Can be null</param>
        public void CopyPageData(PageGroup pageGroup, int sourceIndex,
            IEnumerable<int> destinationIndexCollection)
        {
            // A null destination collection is treated as empty, which makes the call do nothing.
            List<int> destinationIndices = destinationIndexCollection == null
                ? new List<int>() : destinationIndexCollection.ToList();

            // The notifiers are created here, before the data has been copied.
            var enumerateNotifiers = destinationIndices.Select(x => new BitSliceChangeNotifier(Slices.OfType<IPagedBitSlice>(), x)).ToList();

            bool changed = false;
            bool opChanged = false;
            // Only the masked bits of the source page are copied; unpaged bits are shared and need
            // no copy.
            var sourceData = pagedDataStore.GetData(sourceIndex, DeviceDataLevel.Pending);
            foreach (var destinationIndex in destinationIndices)
            {
                // Copying onto the source page itself, or onto a page with equal data, reports no
                // change and leaves its last operation alone.
                if (pagedDataStore.SetData(destinationIndex, DeviceDataLevel.Pending, Width, sourceData))
                {
                    changed = true;
                    opChanged = SetLastOperation(destinationIndex, BitOperation.None) || opChanged;
                    if (destinationIndex.Equals(pagedDataStore.ActivePageIndex))
                    {
                        // Keeps the shared store in step when the active page receives copied
                        // data; its return value is not counted in changed.
                        pagedDataStore.AssertActiveData(DeviceDataLevel.Pending, Width, activeDataStore);
                    }
                }
            }
            if (changed || opChanged)
            {
                // This notice carries no page index, because several pages may have changed.
                var resultantEventArgs = new DeviceTargetDataChangedEventArgs(changed, opChanged, DeviceDataLevel.Pending);
                enumerateNotifiers.ForEach(x => x.NotifyDataChanges(resultantEventArgs));
                OnDataChanged(resultantEventArgs);
            }
        }

        /// <summary>
        /// Adds a new slice to the Paged Register.
        /// </summary>
        /// <param name="bitSlice">Paged Bit Slice to add to the Register.</param>
        public override void AddSlice(IBitSlice bitSlice)
        {
            // The base class registers the slice first, so a rejected page group still leaves the
            // slice added.
            base.AddSlice(bitSlice);

            if (bitSlice is IPagedBitSlice pagedSlice)
            {
                if (PageGroup == null)
                {
                    // The first paged slice fixes the register's page group; every later paged
                    // slice must use the same group.
                    PageGroup = pagedSlice.PageGroup;
                }
                else if (pagedSlice.PageGroup != PageGroup)
                {
                    throw new InvalidOperationException(
                        "Multiple Page Groups not allowed, Register=" + Name + ", PageGroup=" + PageGroup.Name);
                }

                pagedDataStore.ApplyPageCount(pagedSlice.PageGroup.PageCount);
                // Rebuilt for every paged slice, which discards any operation history recorded
                // before the last slice was added.
                pagedOperationHistory = new BitOperation[pagedSlice.PageGroup.PageCount];
                pagedOperationHistory.Fill(BitOperation.None);
                // For example, a 3-bit slice bound at bit 4 adds bits 6 down to 4 to the paged
                // mask.
                pagedDataStore.AddMaskBits(
                    pagedSlice.TargetBinding.LowBitPosition + pagedSlice.Width - 1, pagedSlice.TargetBinding.LowBitPosition);
            }
        }

        /// <summary>
        /// Gets the last operation for a given page.
        /// </summary>
        /// <param name="pageIndex">Target Page Index</param>
        /// <returns>Last operation of the Target Page</returns>
        public BitOperation GetLastOperation(int pageIndex)
        {
            // The active page's operation lives in the base LastOperation, not in the history
            // array.
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                return LastOperation;
            }
            return pagedOperationHistory[pageIndex];
        }
        #endregion

        #region IXElementSerializable Members
        /// <summary>
        /// Serializes the object to an XML Element.
        /// </summary>
        /// <returns>Serialized Element.</returns>
        public override XElement SerializeNode()
        {
            var registerNode = new XElement("Register");

            registerNode.SetAttributeValue(
                "Address", "{0:X}".FormatInvariant(Address));

            // The value is written as comma-separated hex, one entry per page in index order, for
            // example "A5,3".
            string registerValues = string.Empty;
            for (int i = 0; i < pagedDataStore.PageCount; i++)
            {
                registerValues += pagedDataStore.GetData(i, DeviceDataLevel.Pending).ToString("X") + ",";
            }
            // Removes the trailing comma; PageCount is at least 1, so the string is never empty
            // here.
            registerValues = registerValues.Substring(0, registerValues.Length - 1);
            registerNode.SetAttributeValue("Value", registerValues);

            return registerNode;
        }

        /// <summary>
        /// Sets the internal data to this Object based on the given XElement.
        /// </summary>
        /// <param name="element">Serialized Element used to populate internal data.</param>
        public override void DeSerializeNode(XElement element)
        {
            // Entries map to pages by position; empty entries are removed, so a value of "A,,B"
            // loads A into page 0 and B into page 1.
            var valueString = element.AttributeValue("Value", "x");
            var valueArray = valueString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i=0; i<valueArray.Count(); i++)
            {
                // Entries that do not parse are skipped and leave that page unchanged, but later
                // entries keep their positions.
                if (BigInteger.TryParse(
                        valueArray[i],
                        NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture,
                        out var element1))
                {
                    // Writes go straight to the paged store, so no change notices or operation
                    // resets happen while loading.
                    pagedDataStore.SetData(i, DeviceDataLevel.Pending, Width, element1);
                }
            }
            // Copies the loaded active page into the shared store and sends a single page-changed
            // notice if anything changed.
            AssertActivePageIndex(PageGroup);
        }

        #endregion

        /// <summary>
        /// Gets the values that are stored in here
        /// </summary>
        /// <param name="level">This represents the level at which we are getting the data.</param>
        protected sealed override BigInteger DoGetData(DeviceDataLevel level)
        {
            // Base-class reads always come from the shared store, which reflects the active page.
            return activeDataStore.GetData(level);
        }

        /// <summary>
        /// Sets the data on the active page at the given level.
        /// </summary>
        /// <param name="level">The level to set the data</param>
        /// <param name="newData">Data to be set</param>        
        protected sealed override bool DoSetData(DeviceDataLevel level, BigInteger newData)
        {
            return DoSetData(pagedDataStore.ActivePageIndex, level, newData);
        }

        /// <summary>
        /// The history array is updated even for the active page so that it is already current when
        /// the page is switched away.
        /// </summary>
        private bool SetLastOperation(int pageIndex, BitOperation operation)
        {
            // Compares against the stored history entry, or against LastOperation for the active page.
            var changed = pagedOperationHistory[pageIndex] != operation;

            pagedOperationHistory[pageIndex] = operation;
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                changed = SetLastOperation(operation);
            }
            return changed;
        }

        private bool DoSetData(int pageIndex, DeviceDataLevel level, BigInteger newData)
        {
            bool changed = false;

            // The shared store takes the whole value, including unpaged bits; the paged store
            // masks them away.
            if (pageIndex.Equals(pagedDataStore.ActivePageIndex))
            {
                //Setting data to the active page, set it to the active data too
                changed = activeDataStore.SetData(level, Width, newData);
            }
            changed = pagedDataStore.SetData(pageIndex, level, Width, newData) || changed;

            return changed;
        }
    }
}
