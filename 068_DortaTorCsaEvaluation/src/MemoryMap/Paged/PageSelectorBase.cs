using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// A component that encapsulates the a subset of operations and attributes for a uniformly defined set of pages.
    /// </summary>
    public abstract class PageSelectorBase
    {
        /// <summary>
        /// Nothing in this class assigns this field. Subclasses that need a selector field override
        /// the property.
        /// </summary>
        private IBitField pageSelectorBitField;
        private readonly List<IRegister> registers = new List<IRegister>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PageSelectorBase"/> class.
        /// </summary>
        protected PageSelectorBase()
        {
        }

        /// <summary>
        /// Gets all of the pages managed by the selector.
        /// </summary>
        public abstract IEnumerable<IPage> Items { get; }

        /// <summary>
        /// Gets the registers.
        /// </summary>
        /// <value>
        /// The registers.
        /// </value>
        public List<IRegister> Registers
        {
            // The list is mutable and is filled by subclass constructors. Callers get the live
            // list, not a copy.
            get { return registers; }
        }

        /// <summary>
        /// Gets the Paged Bit Field used to select the current page.
        /// </summary>
        public virtual IBitField PageSelectorBitField
        {
            get { return pageSelectorBitField; }
        }

        /// <summary>
        /// Changes the active page the selector should affect.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        internal void SelectPage(int pageIndex)
        {
            // Index validation is left to each subclass's DoSelectPage.
            DoSelectPage(pageIndex);
        }

        /// <summary>
        /// When implemented changes the active page the selector should affect.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        protected abstract void DoSelectPage(int pageIndex);
    }
}
