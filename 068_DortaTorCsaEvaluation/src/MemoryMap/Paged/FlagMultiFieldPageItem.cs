/*
 * Page description for FlagMultiFieldPageSelector, pairing a position and a name with this page's
 * own flag field, which the selector sets to 1 when this page is chosen and to 0 otherwise.
 */
using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    internal class FlagMultiFieldPageItem : IPage
    {
        private readonly int index;
        private readonly string name;
        private IBitField field;

        public FlagMultiFieldPageItem(int index, string name, IBitField field)
        {
            this.index = index;
            this.name = name;
            this.field = field;
        }

        public int Index
        {
            get { return index; }
        }

        public string Name
        {
            get { return name; }
        }

        internal IBitField Field
        {
            get { return field; }
        }
    }
}
