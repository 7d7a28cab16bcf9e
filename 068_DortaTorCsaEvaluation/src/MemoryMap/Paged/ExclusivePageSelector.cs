/*
 * Selects a page by writing the chosen item's stored value into one shared selector field, so the
 * field holds one page's code at a time. The constructor copies the items and adds the field's
 * registers to the base Registers list; SelectPage then calls DoSelectPage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    internal class ExclusivePageSelector : PageSelectorBase
    {
        private readonly IBitField field;
        private readonly List<ExclusivePageItem> items;

        public ExclusivePageSelector(IBitField selectorField, IEnumerable<ExclusivePageItem> items)
        {
            selectorField.AssertParameterNotNull("selectorField");
            items.AssertParameterNotNull("items");
            field = selectorField;
            var registers = field.GetRegistersWithinElement(true);
            // A null result from the field adds nothing to Registers.
            if (registers != null) Registers.AddRange(registers);
            this.items = items.ToList();
        }

        public override IEnumerable<IPage> Items
        {
            get { return items.AsReadOnly(); }
        }

        public override IBitField PageSelectorBitField
        {
            get { return field; }
        }

        protected override void DoSelectPage(int pageIndex)
        {
            // pageIndex is a list position, not the item's Index; with values {0, 2, 5}, index 1
            // writes 2 into the field.
            if (pageIndex < items.Count)
            {
                field.Data = items[pageIndex].Value;
            }
            else
            {
                // An index past the end only logs, and the field keeps its current value.
                TraceLogger.WriteLine("Page selector page index {0} not found.", pageIndex);
            }
        }
    }
}
