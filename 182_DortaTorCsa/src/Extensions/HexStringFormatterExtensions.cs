using System.Numerics;

namespace DortaTor.Csa.Extensions
{
    /// <summary>
    /// Formats an included value into a Hex string.
    /// </summary>
    public static class HexStringFormatterExtensions
    {
        /// <summary>
        /// Formats the passed BigInteger into a <paramref name="width"> character wide Hex string.  
        /// If <paramref name="width"/> is larger than the size of the resulting hex string, the left side 
        /// of the string will be padded with '0'.  If <paramref name="value"/> is larger then <paramref name="width"/>, 
        /// assume that <paramref name="value"/> and it's resulting hex string should be treated as read-only.
        /// </summary>
        /// <param name="value">BigInteger value to convert to a hexadecimal string</param>
        /// <param name="width">The minimum length of the formatted string, padded by 0 as necessary</param>
        /// <returns></returns>
        public static string GetHexString(this BigInteger value, int width = -1)
        {
            // A width of 0 or -1 becomes 2, so 10.GetHexString() returns "0A" and
            // 10.GetHexString(4) returns "000A".
            int formatLength = GetFormatString(width);

            // A value wider than the width is never truncated: 0x1234 with width 2 still gives
            // "1234".
            return value.ToString($"X{formatLength}");
        }

        /// <summary>
        /// Formats the passed long into a <paramref name="width"> character wide Hex string.  
        /// If <paramref name="width"/> is larger than the size of the resulting hex string, the left side 
        /// of the string will be padded with '0'.  If <paramref name="value"/> is larger then <paramref name="width"/>, 
        /// assume that <paramref name="value"/> and it's resulting hex string should be treated as read-only.
        /// </summary>
        /// <param name="value">long value to convert to a hexadecimal string</param>
        /// <param name="width">The minimum length of the formatted string, padded by 0 as necessary</param>
        /// <returns></returns>
        public static string GetHexString(this long value, int width = -1)
        {
            int formatLength = GetFormatString(width);

            // Negative values are formatted as two's complement at full type width, for example
            // -1L gives "FFFFFFFFFFFFFFFF".
            return value.ToString($"X{formatLength}");
        }

        /// <summary>
        /// Formats the passed short into a <paramref name="width"> character wide Hex string.  
        /// If <paramref name="width"/> is larger than the size of the resulting hex string, the left side 
        /// of the string will be padded with '0'.  If <paramref name="value"/> is larger then <paramref name="width"/>, 
        /// assume that <paramref name="value"/> and it's resulting hex string should be treated as read-only.
        /// </summary>
        /// <param name="value">short value to convert to a hexadecimal string</param>
        /// <param name="width">The minimum length of the formatted string, padded by 0 as necessary</param>
        /// <returns></returns>
        public static string GetHexString(this short value, int width = -1)
        {
            int formatLength = GetFormatString(width);

            return value.ToString($"X{formatLength}");
        }

        /// <summary>
        /// Formats the passed int value into a <paramref name="width"> character wide Hex string.  
        /// If <paramref name="width"/> is larger than the size of the resulting hex string, the left side 
        /// of the string will be padded with '0'.  If <paramref name="value"/> is larger then <paramref name="width"/>, 
        /// assume that <paramref name="value"/> and it's resulting hex string should be treated as read-only.
        /// </summary>
        /// <param name="value">int value to convert to a hexadecimal string</param>
        /// <param name="width">The minimum length of the formatted string, padded by 0 as necessary</param>
        /// <returns></returns>
        public static string GetHexString(this int value, int width = -1)
        {
            int formatLength = GetFormatString(width);

            return value.ToString($"X{formatLength}");
        }

        /// <summary>
        /// Only 0 and -1 are mapped to the default; any other width is passed into the format
        /// string unchanged.
        /// </summary>
        private static int GetFormatString(int width)
        {
            const int defaultWidth = 2;
            return width == 0 || width == -1 ? defaultWidth : width;
        }
    }
}
