/*
 * Describes and applies one integer transform: a shift, a 16-bit reversal, an inversion or a
 * 16-bit signed or unsigned conversion. Operation, Direction and Magnitude are set first. ToString
 * builds a label from them, and PerformOperation rewrites the caller's value in place through ref.
 */
using System;

namespace DortaTor.VectorFile.Legacy
{
    internal sealed class BitwiseOperation
    {
        #region Properties
        public BitwiseOperationDirection Direction { get; set; }

        public int Magnitude { get; set; }

        /// <summary>
        /// A new instance reverses bits unless Operation is changed.
        /// </summary>
        public BitwiseOperationType Operation { get; set; } = BitwiseOperationType.Reverse;
        #endregion


        #region Public methods
        public override string ToString()
        {
            switch (this.Operation)
            {
                case BitwiseOperationType.Shift:
                    // Any direction other than Left is labelled as a right shift here.
                    if (this.Direction == BitwiseOperationDirection.Left)
                    {
                        // Only a magnitude of exactly 1 gets the singular "bit", so a magnitude of
                        // 0 reads "bits".
                        if (this.Magnitude == 1)
                            return "Shift left by " + this.Magnitude.ToString() + " bit";
                        else
                            return "Shift left by " + this.Magnitude.ToString() + " bits";
                    }
                    else
                    {
                        if (this.Magnitude == 1)
                            return "Shift right by " + this.Magnitude.ToString() + " bit";
                        else
                            return "Shift right by " + this.Magnitude.ToString() + " bits";
                    }

                case BitwiseOperationType.Reverse:
                    return "Reverse Bits";

                case BitwiseOperationType.Invert:
                    return "Invert Bits";

                case BitwiseOperationType.ToSigned:
                    return "Convert to Signed Integer";

                case BitwiseOperationType.ToUnsigned:
                    return "Convert to Unsigned Integer";

                default:
                    return "Unknown Operation";
            }
        }

        public void PerformOperation(ref int item)
        {
            switch (this.Operation)
            {
                case BitwiseOperationType.Shift:
                    // C# masks an int shift count to its low 5 bits, so a magnitude of 33 shifts
                    // by 1. Right shift sign-extends negative values. A direction that is neither
                    // Left nor Right leaves item unchanged.
                    if (this.Direction == BitwiseOperationDirection.Left)
                        item = item << this.Magnitude;
                    else if (this.Direction == BitwiseOperationDirection.Right)
                        item = item >> this.Magnitude;

                    break;

                case BitwiseOperationType.Reverse:
                    ulong res = 0;
                    // Only the low 16 bits are reversed and any higher bits are dropped. For
                    // example, 1 becomes 0x8000 (32768), and 0x0003 becomes 0xC000.
                    for (int i = 0; i < 16; ++i)
                    {
                        res = (res << 1) + ((uint)(item & 1));
                        item >>= 1;
                    }

                    item = (int)res;
                    break;

                case BitwiseOperationType.Invert:
                    // Flips all 32 bits, so 0 becomes -1 and 5 becomes -6.
                    item = ~item;
                    break;

                case BitwiseOperationType.ToSigned:
                    // In an unchecked context this keeps the low 16 bits and sign-extends them, so
                    // 65535 becomes -1 and 70000 becomes 4464.
                    item = (Int16)(item);
                    break;

                case BitwiseOperationType.ToUnsigned:
                    // This keeps the low 16 bits as unsigned, so -1 becomes 0xFFFF (65535).
                    item = unchecked((UInt16)(item));
                    break;
                default:
                    // Operation values not matched above leave item unchanged.
                    break;
            }
        }
        #endregion
    }
}
