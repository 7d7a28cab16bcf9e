/*
 * Selects a page through a separate flag field for each item: every field is cleared, then the
 * chosen one is set to 1. The constructor gathers the registers of all item fields into the base
 * Registers list.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    internal class FlagMultiFieldPageSelector : PageSelectorBase
    {
        private readonly List<FlagMultiFieldPageItem> items;

        public FlagMultiFieldPageSelector(IEnumerable<FlagMultiFieldPageItem> items)
        {
            items.AssertParameterNotNull("items");
            this.items = items.ToList();
            IEnumerable<IRegister> registers = null;
            foreach (var item in this.items)
            {
                registers = item.Field.GetRegistersWithinElement(true);
                // Several fields can share a register, so each register is added once, and null
                // results are skipped.
                if (registers != null) foreach (var register in registers) if (!Registers.Contains(register)) Registers.Add(register);
            }
        }

        public override IEnumerable<IPage> Items
        {
            get { return items.AsReadOnly(); }
        }

        protected override void DoSelectPage(int pageIndex)
        {
            if (pageIndex < items.Count)
            {
                // Clearing must run before the set below, or the chosen field would be zeroed
                // again; with three items, index 2 leaves the fields at 0, 0, 1.
                foreach (var fmfPageItem in items)
                {
                    fmfPageItem.Field.Data = 0;
                }
                items[pageIndex].Field.Data = 1;
            }
            else
            {
                TraceLogger.WriteLine("Page selector page index {0} not found.", pageIndex);
            }
        }
    }
}
