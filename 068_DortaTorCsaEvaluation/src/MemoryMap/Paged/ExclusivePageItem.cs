/*
 * Immutable page description used by ExclusivePageSelector: a position, a display name, and the
 * value written into the selector field when this page is chosen.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    internal class ExclusivePageItem : IPage
    {
        private readonly int index;
        private readonly string name;
        /// <summary>
        /// Whole value written into the selector field, not a bit position.
        /// </summary>
        private readonly int value;

        public ExclusivePageItem(int index, string name, int value)
        {
            this.index = index;
            this.name = name;
            this.value = value;
        }

        public int Index
        {
            get { return index; }
        }

        public string Name
        {
            get { return name; }
        }

        internal int Value
        {
            get { return value; }
        }
    }
}
