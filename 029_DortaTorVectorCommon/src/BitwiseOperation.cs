/*
 * Describes one bitwise step on an int (a shift, a 16-bit reversal, an inversion, or a 16-bit
 * signed or unsigned narrowing) and applies it in place through PerformOperation, while ToString
 * gives a readable label for the same settings. Direction and Magnitude matter only for Shift.
 */
using System;

namespace DortaTor.Vector.Common
{
    class BitwiseOperation
    {
        public BitwiseOperations Operation
        {
            get { return op;}
            set { op = value; }
        }
        public BitwiseDirection Direction
        {
            get { return dir; }
            set { dir = value; }
        }
        public int Magnitude
        {
            get { return mag; }
            set { mag = value; }
        }
        
        public enum BitwiseDirection
        {
            Left,
            Right
        }
        public enum BitwiseOperations
        {
            Shift,
            Reverse,
            Invert,
            ToUnsigned,
            ToSigned
        }
        /// <summary>
        /// Defaults to Reverse; dir defaults to Left and mag to 0, so a fresh Shift is a shift by
        /// zero bits.
        /// </summary>
        private BitwiseOperations op = BitwiseOperations.Reverse;
        private BitwiseDirection dir;
        private int mag;


        public override string ToString()
        {
            switch(op)
            {
                case BitwiseOperations.Shift:
                    if (dir == BitwiseDirection.Left)
                    {
                        // Only a magnitude of exactly 1 gets the singular "bit"; 0 or negative
                        // magnitudes read "bits".
                        if (mag == 1)
                        {
                            return "Shift left by " + mag.ToString() + " bit";
                        }
                        else
                        {
                            return "Shift left by " + mag.ToString() + " bits";
                        }
                    }
                    else
                    {
                        if (mag == 1)
                        {
                            return "Shift right by " + mag.ToString() + " bit";
                        }
                        else
                        {
                            return "Shift right by " + mag.ToString() + " bits";
                        }
                    }
                case BitwiseOperations.Reverse:
                    return "Reverse Bits";
                case BitwiseOperations.Invert:
                    return "Invert Bits";
                case BitwiseOperations.ToSigned:
                    return "Convert to Signed Integer";
                case BitwiseOperations.ToUnsigned:
                    return "Convert to Unsigned Integer";
                default:
                    return "Unknown Operation";
            }
        }

        public void PerformOperation(ref int item)
        {
                switch (op)
                {
                    case BitwiseOperations.Shift:
                        if (dir == BitwiseDirection.Left)
                        {
                            // C# uses only the low five bits of the count for an int, so a
                            // magnitude of 33 shifts by 1; the right shift below is arithmetic and
                            // copies the sign bit.
                            item = item << mag;
                        }
                        else if (dir== BitwiseDirection.Right)
                        {
                            item = item >> mag;
                        }
                        break;
                    case BitwiseOperations.Reverse:
                        {
                            ulong reversed = 0;
                            // Takes the low 16 bits one at a time from the bottom and pushes them
                            // into reversed from the top, so bit 0 ends at bit 15; e.g. 1 becomes
                            // 0x8000 (32768) and 0x00F0 becomes 0x0F00. Bits above 15 are
                            // discarded, so the sign of item never reaches the result.
                            for (int n = 0; n < 16; n++)
                            {
                                reversed = (reversed << 1) + ((ulong)item & 1);
                                item = item >> 1;
                            }
                            item = (int)reversed;
                            break;
                        }
                    case BitwiseOperations.Invert:
                        // Flips all 32 bits, so 0 becomes -1 and 5 becomes -6.
                        item = ~item;
                        break;
                    case BitwiseOperations.ToSigned:
                        // In the default unchecked context this keeps the low 16 bits with bit 15
                        // as the sign; e.g. 0xFFFF (65535) becomes -1 and 0x8000 becomes -32768.
                        item = (short)item;
                        break;
                    case BitwiseOperations.ToUnsigned:
                        // Reinterprets the low 16 bits as unsigned, e.g. -1 becomes 0xFFFF
                        // (65535); higher bits are dropped.
                        item = unchecked((ushort)item);
                        break;

                }
            }
        }
    
}
