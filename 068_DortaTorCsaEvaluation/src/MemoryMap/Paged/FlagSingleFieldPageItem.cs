/*
 * Page description for FlagSingleFieldPageSelector: a position, a name, and the bit offset in the
 * selector field that marks this page as chosen.
 */
namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    internal class FlagSingleFieldPageItem : IPage
    {
        private readonly int index;
        private readonly string name;
        /// <summary>
        /// Offset 3 gives the field value 1 &lt;&lt; 3 = 8.
        /// </summary>
        private readonly int offset;

        public FlagSingleFieldPageItem(int index, string name, int offset)
        {
            this.index = index;
            this.name = name;
            this.offset = offset;
        }

        public int Index
        {
            get { return index; }
        }

        public string Name
        {
            get { return name; }
        }

        internal int Offset
        {
            get { return offset; }
        }
    }
}
