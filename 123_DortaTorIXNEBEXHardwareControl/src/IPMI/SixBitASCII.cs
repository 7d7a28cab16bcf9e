using System.Collections;
using System.Text;

namespace DortaTor.IPMI
{
    /// <summary>
    /// IPMI 6-bit packed ASCII: each character is its code minus 0x20 (' ' to '_') in 6 bits,
    /// least significant bit first.
    /// </summary>
    public static class SixBitASCII
    {
        /// <summary>
        /// Writes the characters of s into b from bit j on, advancing j past them.
        /// </summary>
        public static void ToSixBitASCII(string s, ref BitArray b, ref int j)
        {
            foreach (char c in s)
            {
                int code = (c - 0x20) & 0x3F;
                for (int k = 0; k < 6; k++)
                {
                    b[j++] = ((code >> k) & 1) > 0;
                }
            }
        }

        /// <summary>
        /// Reads one character from every whole 6 bits of a.
        /// </summary>
        public static string FromSixBitASCII(BitArray a)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i + 6 <= a.Length; i += 6)
            {
                int code = 0;
                for (int k = 0; k < 6; k++)
                {
                    code |= (a[i + k] ? 1 : 0) << k;
                }
                s.Append((char)(code + 0x20));
            }
            return s.ToString();
        }
    }
}
