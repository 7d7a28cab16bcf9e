/*
 * Pairs a bit element with the bit position, zero or higher, where a slice starts within it. Both
 * values are fixed at construction.
 */
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public sealed class BitBinding<TElement> : IBitBinding<TElement>
        where TElement : IBitElement
    {
        #region Fields

        private readonly TElement element;
        /// <summary>
        /// Offset of the lowest bit, counted from bit 0 of the element's data.
        /// </summary>
        private readonly int lowBitPosition;

        #endregion Fields

        #region Constructors

        public BitBinding(TElement element, int lowBitPosition)
        {
            ExceptionHelpers.AssertParameterNotNull(element, nameof(element));
            ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(lowBitPosition, 0, nameof(lowBitPosition));

            this.element = element;
            this.lowBitPosition = lowBitPosition;
        }

        #endregion Constructors

        #region Properties

        public TElement Element => this.element;

        public int LowBitPosition => this.lowBitPosition;

        #endregion Properties
    }
}
