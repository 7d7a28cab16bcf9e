using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Extensions;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Represents a group of pages.
    /// </summary>
    public sealed class PageGroup : IMemoryMapElement, Evaluation.Interfaces.IPageGroupInfo, DortaTor.Csa.Interfaces.IXElementSerializable
    {
        #region Constructors

        /// <summary>
        /// Initialize a new instance of <see cref="PageGroup"/>.
        /// </summary>
        /// <param name="uniqueId">Unique identifier</param>
        /// <param name="name">Name of page group</param> 
        /// <param name="pageCount">Number to pages in the page group</param>
        public PageGroup(string uniqueId, string name, int pageCount)
        {
            // uniqueId and name must be non-empty and a group needs at least MinPageCount (two)
            // pages; a single-page group is rejected at construction.
            ExceptionHelpers.AssertStringNotNullOrEmpty(uniqueId, nameof(uniqueId));
            ExceptionHelpers.AssertStringNotNullOrEmpty(name, nameof(name));
            ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(pageCount, MinPageCount, nameof(pageCount));

            this.uniqueId = uniqueId;
            this.name = name;
            this.pageCount = pageCount;
        }

        #endregion

        /// <summary>
        /// Occurs when active page selection changes
        /// </summary>
        public event EventHandler ActivePageIndexChanged;

        /// <summary>
        /// Gets the unique identifier for the GroupPage.
        /// </summary>
        public string UniqueId
        {
            get { return this.uniqueId; }
        }

        /// <summary>
        /// Gets the name for the GroupPage.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets the number of pages in the GroupPage.
        /// </summary>
        public int PageCount
        {
            get { return this.pageCount; }
        }

        /// <summary>
        /// Gets or sets the index of the currently active page.
        /// </summary>
        public int ActivePageIndex
        {
            get { return this.activePageIndex; }
            set
            {
                // The valid range is 0 to pageCount - 1 inclusive, so with three pages only 0, 1
                // and 2 are accepted.
                ExceptionHelpers.AssertParameterInRange(value, 0, this.pageCount - 1, nameof(value));  // Page index must be within a valid range

                // Setting the same index again is a no-op: registers, the selector and listeners
                // are only touched on an actual change.
                if (!value.Equals(this.activePageIndex))
                {
                    // The field is stored before registers and the selector are told, so anything
                    // they read back through ActivePageIndex already sees the new page.
                    this.activePageIndex = value;

                    // Update any listening registers
                    RegisterList.ForEach(register => register.AssertActivePageIndex(this));

                    // Update the page selector
                    if (this.pageSelector != null)
                    {
                        // The selector is optional; a group with no selector still switches pages
                        // and notifies registers and listeners.
                        this.pageSelector.SelectPage(this.activePageIndex);
                    }

                    OnActivePageIndexChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="System.Collections.Generic.IEnumerable{IRegister}"/> of all registers that are populated by this page group.
        /// </summary>
        public IEnumerable<IRegister> Registers
        {
            get { return this.RegisterList.AsReadOnly(); }
        }
        
        public IEnumerable<Paged.IPagedBitField> Bitfields
        {
            get { return this.bitfields.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the <see cref="PageSelectorBase"/> for the GroupPage.
        /// </summary>
        public PageSelectorBase PageSelector
        {
            get { return this.pageSelector; }
        }

        /// <summary>
        /// Gets an <see cref="IEnumerable{IPage}"/> of pages associated with pageSelector.
        /// </summary>
        public IEnumerable<IPage> Pages
        {
            // This dereferences pageSelector with no null check, unlike the setter above, so it
            // needs RetrievePageSelector to have been called first.
            get { return pageSelector.Items; }
        }

        /// <summary>
        /// Name of the PageGroup.
        /// </summary>
        public string PageGroupName
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Number of pages in the PageGroup.
        /// </summary>
        public int PageGroupPageCount
        {
            get { return this.PageCount; }
        }

        /// <summary>
        /// Names of pages in the PageGroup.
        /// </summary>
        public IEnumerable<string> PageGroupPageNames
        {
            get
            {
                for (int i = 0; i < this.PageCount; ++i)
                {
                    // Names are generated from the group name and index rather than stored, e.g.
                    // group "Cfg" with two pages gives "Cfg 0" and "Cfg 1".
                    yield return $"{Name} {i}";
                }
            }
        }

        private List<IPagedRegister> RegisterList
        {
            get
            {
                // Every read of this list first pulls in registers from any bitfields added since
                // the last read, so callers always see the current set.
                this.RefreshRegisters();
                return this.registers;
            }
        }
        #region Methods
        
        /// <summary>
        /// Copies data in the given source page to a collection of destination pages. 
        /// The contents of the registers associated with the given source page are copied to the registers associated with the destination pages.
        /// </summary>
        /// <param name="sourceIndex">Page index of the page to be copied from.</param>
        /// <param name="destinationIndexArray">An array of indexes of the pages to be copied to.</param>
        public void CopyPageData(int sourceIndex, params int[] destinationIndexArray)
        {
            this.CopyPageData(sourceIndex, (IEnumerable<int>)destinationIndexArray);
        }

        /// <summary>
        /// Copies data in the given source page to a collection of destination pages. 
        /// The contents of the registers associated with the given source page are copied to the registers associated with the destination pages.
        /// </summary>
        /// <param name="sourceIndex">Page index of the page to be copied from.</param>
        /// <param name="destinationIndexCollection">A collection of indexes of the pages to be copied to.</param>
        public void CopyPageData(int sourceIndex, IEnumerable<int> destinationIndexCollection)
        {
            ExceptionHelpers.AssertParameterNotNull(destinationIndexCollection, nameof(destinationIndexCollection));
            // Only the upper bound is checked here; the index must be below pageCount.
            ExceptionHelpers.AssertParameterLessThan(sourceIndex, this.pageCount, nameof(sourceIndex));

            // An empty destination collection returns without touching any register.
            if (destinationIndexCollection.Any())  // Only do the copy if we have indexes to copy to
            {
                // Validate all of the destination arguments
                foreach (int i in destinationIndexCollection.ToList())
                {
                    ExceptionHelpers.AssertParameterLessThan(i, this.pageCount, nameof(destinationIndexCollection));
                }

                // Duplicates and the source itself are removed, e.g. source 1 with destinations
                // {1, 2, 2, 3} copies only to 2 and 3.
                IEnumerable<int> destinationFiltered = destinationIndexCollection.Distinct().Where(i => i != sourceIndex);

                if (destinationFiltered.Any())  // Only do the copy if we have indexes (remaining after collection members that match the source index are removed) to copy to
                {
                    // destinationFiltered is a deferred query, so each register re-evaluates it
                    // against the original collection.
                    this.RegisterList.ForEach(reg => reg.CopyPageData(this, sourceIndex, destinationFiltered));
                }
            }
        }

        /// <summary>
        /// Adds a <see cref="IPagedBitField"/> to the PageGroup collection of BitFields.
        /// </summary>
        /// <param name="bitfield">The bitfield to add.</param>
        public void AddBitField(Paged.IPagedBitField bitfield)
        {
            ExceptionHelpers.AssertParameterNotNull(bitfield, nameof(bitfield));

            this.bitfields.Add(bitfield);
        }

        /// <summary>
        /// Sets the <see cref="PageSelectorBase"/> for this PageGroup.
        /// </summary>
        /// <param name="thePageSelector">This pages <see cref="PageSelectorBase"/></param>
        public void RetrievePageSelector(PageSelectorBase thePageSelector)
        {
            // Replaces any earlier selector; passing null detaches it.
            this.pageSelector = thePageSelector;
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Triggers the <see cref="ActivePageIndexChanged"/> event.
        /// </summary>
        /// <param name="e">EventArgs containing event related information.</param>
        private void OnActivePageIndexChanged(EventArgs e)
        {
            // Raise passes the event field by ref.
            e.Raise(this, ref this.ActivePageIndexChanged);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Creates a new <see cref="System.Xml.Linq.XElement"/> named PageGroup that holds the unique identifier
        /// and the active page index of this PageGroup as attributes.
        /// </summary>
        /// <returns>The new <see cref="System.Xml.Linq.XElement"/>.</returns>
        public XElement SerializeNode()
        {
            XElement pgNode = new XElement("PageGroup");

            pgNode.SetAttributeValue("UniqueId", this.uniqueId);
            // Only the identifier and active page are stored; page data and the selector are not
            // part of this element.
            pgNode.SetAttributeValue("ActivePageIndex", this.activePageIndex);

            return pgNode;
        }

        /// <summary>
        /// Deserializes the given <see cref="System.Xml.Linq.XElement"/>. The active page index is restored only when the
        /// element is a PageGroup element that applies to this PageGroup; otherwise the element is ignored.
        /// </summary>
        /// <param name="info">The <see cref="System.Xml.Linq.XElement"/> to deserialize.</param>
        public void DeSerializeNode(XElement info)
        {
            // Elements with any other name are ignored without error.
            if (info.Name == "PageGroup")
            {
                // Validate that the information included in the XML storage applies to this PageGroup.
                if ((info.AttributeValue("UniqueId", string.Empty) == this.uniqueId) ||
                    (info.AttributeValue("Name", string.Empty) == this.name) ||
                    (info.AttributeValue("Name", string.Empty) == this.uniqueId))  // Legacy support of storage that held the unique ID in the Name attribute.
                {
                    // The stored index goes through ActivePageIndex, so it is range-checked and
                    // registers, the selector and listeners are notified; if the attribute is
                    // missing the current index is kept.
                    this.ActivePageIndex = info.AttributeValue("ActivePageIndex", this.activePageIndex);
                }
            }
        }

        #endregion

        #region Private helpers
        /// <summary>
        /// Refreshes the list of registers we are paged over
        /// </summary>
        private void RefreshRegisters()
        {
            // Only bitfields added since the previous refresh are scanned; bitfieldCurrentCount
            // marks how many have already been processed.
            if (this.bitfieldCurrentCount < this.bitfields.Count)
            {
                // Registers shared by several bitfields, or already known, are added only once;
                // non-paged registers are dropped by OfType.
                IEnumerable<IPagedRegister> distinctRegisters = (
                    from bf in this.bitfields.Skip(this.bitfieldCurrentCount)
                    from reg in bf.GetRegistersWithinElement(true)
                    select reg).OfType<IPagedRegister>().Distinct().Where(reg => !this.registers.Contains(reg));

                this.registers.AddRange(distinctRegisters);

                // Advanced after the new registers are added, so the same bitfields are not
                // scanned again.
                this.bitfieldCurrentCount = this.bitfields.Count;
            }
        }
        #endregion

        #region Constant, Fields

        /// <summary>
        /// A paged group needs at least two pages.
        /// </summary>
        private const int MinPageCount = 2;

        // Page group information
        private readonly string uniqueId;
        private readonly string name;
        private readonly int pageCount;
        private PageSelectorBase pageSelector; // The PageSelector being used (if applicable).

        // Page world
        private readonly List<Paged.IPagedRegister> registers = new List<IPagedRegister>();
        private readonly List<Paged.IPagedBitField> bitfields = new List<IPagedBitField>();  // The BitFields of this PageGroup.

        private int activePageIndex;
        private int bitfieldCurrentCount;
        #endregion
    }
}
