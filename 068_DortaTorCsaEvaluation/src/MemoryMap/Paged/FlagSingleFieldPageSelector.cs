/*
 * Selects a page by writing a one-bit value into a single selector field, with the set bit taken
 * from the chosen item's offset. The field's registers are added to the base Registers list at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    internal class FlagSingleFieldPageSelector : PageSelectorBase
    {
        private readonly IBitField field;
        private readonly List<FlagSingleFieldPageItem> items;

        public FlagSingleFieldPageSelector(IBitField selectorField, IEnumerable<FlagSingleFieldPageItem> items)
        {
            selectorField.AssertParameterNotNull("selectorField");
            items.AssertParameterNotNull("items");
            field = selectorField;
            var registers = field.GetRegistersWithinElement(true);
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
            if (pageIndex < items.Count)
            {
                // The shift is done on an int, so C# uses only the low five bits of the offset:
                // offset 2 writes 4, offset 32 writes 1, and offset 31 gives a negative value.
                field.Data = 1 << items[pageIndex].Offset;
            }
            else
            {
                TraceLogger.WriteLine("Page selector page index {0} not found.", pageIndex);
            }
        }
    }
}
