/*
 * Converts Yoda value strings to numbers. ConvertYodaValueToDecimal parses an int with
 * ParseNumber. ConvertUnsignedYodaValueToBigInteger reads either plain decimal or Verilog-style
 * values such as 8'hFF, choosing the base from the tick prefix. Both methods report failures as an
 * ArgumentException whose message starts with the caller-supplied field name, and keep the
 * parser's exception as the inner exception.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Numerics;
using System;
using System.Numerics;
using System.Linq;
using System.Text.RegularExpressions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    static class YodaValueConverter
    {
        public static int ConvertYodaValueToDecimal(string yodaValue, string fieldName)
        {
            if(null == yodaValue)
            {
                throw new ArgumentException(fieldName + " is null");
            }
            if(yodaValue == string.Empty)
            {
                throw new ArgumentException(fieldName + " is empty");
            }
            // The check only requires at least one digit or apostrophe anywhere, so a string like
            // "x1" passes here and rejecting it is left to ParseNumber.
            Regex numeralsRegex = new Regex("[0-9']");
            if(false == numeralsRegex.IsMatch(yodaValue))
            {
                throw new ArgumentException(fieldName + " contains no numerals");
            }
            // The three caught exception types are rewrapped so callers only need to catch
            // ArgumentException; other exception types pass through unchanged.
            try
            {
                //use the more capable parser to handle leading zeros as well
                return yodaValue.ParseNumber<int>();
            }
            catch (InvalidOperationException ioException)
            {
                throw new ArgumentException(fieldName + " error: " + ioException.Message, ioException);
            }
            catch(NotImplementedException niException)
            {
                throw new ArgumentException(fieldName + " error: " + niException.Message, niException);
            }
            catch(FormatException formatException)
            {
                throw new ArgumentException(fieldName + " error: " + formatException.Message, formatException);
            }
        }

        public static BigInteger ConvertUnsignedYodaValueToBigInteger(string yodaValue, string fieldName)
        {
            if (null == yodaValue)
            {
                throw new ArgumentException(fieldName + " is null");
            }

            // With no tick in the value, it is parsed as plain decimal.
            int numberBase = 10; //decimal

            string nonVerilogValue = yodaValue.Trim();
            // Only the first apostrophe is used. For "8'hFF" tickIndex is 1, Substring(1, 2) gives
            // "'h", and that is matched case-insensitively against the known specifiers; the width
            // before the tick is dropped.
            int tickIndex = nonVerilogValue.IndexOf("'");
            if(tickIndex >=0) //-1 == not found
            {
                var prefix = VerilogSpecifiers.Specifiers.FirstOrDefault
                    (x => x.Prefix.EqualsOrdinal(nonVerilogValue.Substring(tickIndex, 2), true));
                if(null == prefix)
                {
                    throw new ArgumentException(fieldName + " has invalid verilog format (prefix must be 'h, 'd, 'o, or 'b)");
                }
                // Keeps the trimmed digits after the two-character prefix, so "8'hFF" becomes
                // "FF". A value that ends right at the prefix becomes empty.
                nonVerilogValue = nonVerilogValue.Length > (tickIndex + 2) ? 
                    nonVerilogValue.Substring(tickIndex + 2).Trim() : string.Empty;
                // Underscores used as digit separators are removed, so 'b1010_0101 is parsed as
                // 10100101.
                if(nonVerilogValue.Contains("_"))
                {
                    nonVerilogValue = nonVerilogValue.Replace("_", string.Empty);
                }
                numberBase = prefix.Base;
            }
            try
            {
                switch(numberBase)
                {
                    // Binary and octal are parsed as ulong, which limits them to 64 bits. Decimal
                    // and hex are parsed as BigInteger.
                    case 2:
                    case 8:
                        {
                            return nonVerilogValue.ParseFromBase<ulong>(numberBase);
                        }
                    case 10:
                        {
                            //no length limit
                            return nonVerilogValue.ParseFromBase<BigInteger>(numberBase);
                        }
                    case 16:
                        {
                            // A leading zero is prepended before hex parsing, so "FF" is parsed as
                            // "0FF".
                            return ("0"+nonVerilogValue).ParseFromBase<BigInteger>(numberBase);
                        }
                    // Reached only when a matched specifier carries a base other than 2, 8, 10 or
                    // 16.
                    default:
                        throw new ArgumentException
                            (string.Format("{0} uses invalid number base {1} (must be 2, 8, 10 or 16)", fieldName, numberBase));
                }
            }
            catch (InvalidOperationException ioException)
            {
                throw new ArgumentException(fieldName + " error: " + ioException.Message, ioException);
            }
            catch (NotImplementedException niException)
            {
                throw new ArgumentException(fieldName + " error: " + niException.Message, niException);
            }
            catch (FormatException formatException)
            {
                throw new ArgumentException(fieldName + " error: " + formatException.Message, formatException);
            }
        }
    }
}
