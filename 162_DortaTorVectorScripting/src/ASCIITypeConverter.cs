/*
 * Converts between the text carried in script commands and typed .NET values, either one value or
 * a comma-separated list. FromString and ToString first remove the Array flag from the requested
 * ScriptParameterType, then switch on the base type that remains and call a private helper for it.
 * Every helper uses XmlConvert, so numbers and booleans follow XML Schema text forms and do not
 * depend on the current culture. Both public methods report any failure as a ScriptException whose
 * code says what kind of failure it was, so callers only have to catch one type. Array values are
 * joined and split on a bare comma, with no escaping.
 */
using System;
using System.Xml;

namespace DortaTor.Vector.Scripting
{
    public class ASCIITypeConverter : ScriptTypeConverterBase
    {
        /// <summary>
        /// Parses s into the type named by type_id and returns either a boxed scalar or a typed
        /// array such as int[]. For example, s = "1,2,3" with Int|Array gives int[] {1, 2, 3},
        /// while the same s with plain Int raises a FormatException, which is reported as
        /// ScriptExceptionCode.Format.
        /// </summary>
        public override object FromString(string s, ScriptParameterType type_id)
        {
            try
            {
                // The null check throws inside the try, so the ArgumentNullException handler below
                // turns it into a ScriptException with code ArgumentNull.
                if (s == null)
                {
                    throw new ArgumentNullException();
                }

                // Array is a flag combined with the base type, so testing it with AND works
                // whatever base type is set alongside it.
                bool array_ = (type_id & ScriptParameterType.Array) != 0;
                if (array_)
                {
                    // XOR clears the flag, which is known to be set at this point, and leaves only
                    // the base type the switch compares against; for example, Int|Array becomes
                    // Int.
                    type_id ^= ScriptParameterType.Array;
                }

                switch (type_id)
                {
                    // Each case passes array_ on, so one helper handles both the scalar form and
                    // the list form of its type.
                    case ScriptParameterType.Bool: return _FromStringToBool(s, array_);
                    case ScriptParameterType.Byte: return _FromStringToByte(s, array_);
                    case ScriptParameterType.Char: return _FromStringToChar(s, array_);
                    case ScriptParameterType.Double: return _FromStringToDouble(s, array_);
                    case ScriptParameterType.Float: return _FromStringToFloat(s, array_);
                    case ScriptParameterType.Int: return _FromStringToInt(s, array_);
                    case ScriptParameterType.Long: return _FromStringToLong(s, array_);
                    case ScriptParameterType.Short: return _FromStringToShort(s, array_);
                    case ScriptParameterType.UInt: return _FromStringToUInt(s, array_);
                    case ScriptParameterType.ULong: return _FromStringToULong(s, array_);
                    case ScriptParameterType.UShort: return _FromStringToUShort(s, array_);
                    // s is typed as string here, so overload resolution picks the helper that
                    // returns s or splits it into a string[].
                    case ScriptParameterType.String: return _FromStringToString(s, array_);
                    // Any type without a case, including Custom and Void, goes to the
                    // single-argument FromString fallback with s unchanged, and the Array flag
                    // plays no part there.
                    default: return FromString(s); ;
                }
            }
            catch (ArgumentNullException e)
            {
                // This handler has to come before the general Exception handler, because
                // ArgumentNullException would otherwise be reported as Unknown.
                throw new ScriptException(ScriptExceptionCode.ArgumentNull, "Exception: Cannot " +
                                            "convert null parameter.", e);
            }
            catch (FormatException e)
            {
                // XmlConvert raises FormatException when an element is not a valid text form: for
                // example "abc" for int, the empty middle element of "1,,2", or a string of more
                // than one character for char.
                throw new ScriptException(ScriptExceptionCode.Format, "Exception: Parameter is not " +
                                            "in correct format.", e);
            }
            catch (OverflowException e)
            {
                // XmlConvert raises OverflowException when a number is out of range for the target
                // type, such as "300" for byte or "-1" for uint.
                throw new ScriptException(ScriptExceptionCode.Overflow, "Exception: Parameter conversion " +
                                            "resulted in overflow.", e);
            }
            catch (Exception e)
            {
                // Any other failure gets code Unknown, and the original exception is kept as the
                // inner exception.
                throw new ScriptException(ScriptExceptionCode.Unknown, e);
            }
        }

        /// <summary>
        /// Formats obj as text for the type named by type_id. obj must already be exactly that CLR
        /// type, or an array of it, because the helpers cast or unbox it directly. For example, a
        /// boxed long passed with type Int fails the (int) unbox with InvalidCastException and is
        /// reported as InvalidCast, even if the value would fit in an int.
        /// </summary>
        public override string ToString(object obj, ScriptParameterType type_id)
        {
            try
            {
                // A null obj is thrown inside the try so it is reported with code ArgumentNull,
                // the same as in FromString.
                if (obj == null)
                {
                    throw new ArgumentNullException();
                }

                bool array_ = (type_id & ScriptParameterType.Array) != 0;
                if (array_)
                {
                    // The Array flag is cleared the same way FromString clears it, so both
                    // directions agree on the base type.
                    type_id ^= ScriptParameterType.Array;
                }

                switch (type_id)
                {
                    case ScriptParameterType.Bool: return _FromBoolToString(obj, array_);
                    case ScriptParameterType.Byte: return _FromByteToString(obj, array_);
                    case ScriptParameterType.Char: return _FromCharToString(obj, array_);
                    case ScriptParameterType.Double: return _FromDoubleToString(obj, array_);
                    case ScriptParameterType.Float: return _FromFloatToString(obj, array_);
                    case ScriptParameterType.Int: return _FromIntToString(obj, array_);
                    case ScriptParameterType.Long: return _FromLongToString(obj, array_);
                    case ScriptParameterType.Short: return _FromShortToString(obj, array_);
                    case ScriptParameterType.UInt: return _FromUIntToString(obj, array_);
                    case ScriptParameterType.ULong: return _FromULongToString(obj, array_);
                    case ScriptParameterType.UShort: return _FromUShortToString(obj, array_);
                    // obj is typed as object here, so this binds to the overload that joins a
                    // string[] or casts obj to string, not to the parsing overload.
                    case ScriptParameterType.String: return _FromStringToString(obj, array_);
                    // Types without a case go to the single-argument ToString fallback, which
                    // formats obj without any type-specific handling.
                    default: return ToString(obj); ;
                }
            }
            catch (ArgumentNullException e)
            {
                throw new ScriptException(ScriptExceptionCode.ArgumentNull, "Exception: Cannot " +
                                            "convert null parameter.", e);
            }
            catch (InvalidCastException e)
            {
                // InvalidCastException comes from the helpers' casts and unboxing when obj does
                // not have the expected CLR type.
                throw new ScriptException(ScriptExceptionCode.InvalidCast, "Exception: Parameter " +
                                            "cast invalid.", e);
            }
            catch (OverflowException e)
            {
                throw new ScriptException(ScriptExceptionCode.Overflow, "Exception: Parameter conversion " +
                                            "resulted in overflow.", e);
            }
            catch (Exception e)
            {
                // This method has no FormatException handler, so a FormatException raised here is
                // reported with code Unknown.
                throw new ScriptException(ScriptExceptionCode.Unknown, e);
            }
        }

        /// <summary>
        /// Accepts the XML Schema boolean forms "true", "false", "1" and "0", and rejects "True"
        /// with a FormatException. In array form, "1,false" gives bool[] {true, false}.
        /// </summary>
        private object _FromStringToBool(string s, bool is_array)
        {
            if (is_array)
            {
                // Split always returns at least one element, so an empty s becomes one empty
                // element, which then fails to parse.
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    bool[] values = new bool[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToBoolean(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToBoolean(s);
        }

        /// <summary>
        /// Writes lowercase "true" or "false", and for arrays joins the values with commas; for
        /// example, {true, false} gives "true,false".
        /// </summary>
        private string _FromBoolToString(object obj, bool is_array)
        {
            if (is_array)
            {
                // The cast throws InvalidCastException unless obj is exactly a bool[].
                bool[] input = (bool[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                // An empty array has no text form in this converter; the ArgumentNullException is
                // reported by ToString with code ArgumentNull.
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((bool)obj);
        }

        /// <summary>
        /// Each element must be a decimal integer from 0 to 255; "256" raises OverflowException and
        /// "0x1F" raises FormatException.
        /// </summary>
        private object _FromStringToByte(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    byte[] values = new byte[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToByte(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToByte(s);
        }

        /// <summary>
        /// Bytes are written in plain decimal form, so the output parses back through
        /// _FromStringToByte unchanged.
        /// </summary>
        private string _FromByteToString(object obj, bool is_array)
        {
            if (is_array)
            {
                byte[] input = (byte[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((byte)obj);
        }

        /// <summary>
        /// XmlConvert.ToChar needs each element to be exactly one character, so "a,b" gives {'a',
        /// 'b'}, while "ab" or an empty element raises FormatException.
        /// </summary>
        private object _FromStringToChar(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    char[] values = new char[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToChar(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToChar(s);
        }

        /// <summary>
        /// A char array is written as its characters separated by commas; a ',' element therefore
        /// cannot be read back as the same array.
        /// </summary>
        private string _FromCharToString(object obj, bool is_array)
        {
            if (is_array)
            {
                char[] input = (char[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((char)obj);
        }

        /// <summary>
        /// Accepts XML Schema doubles, including "INF", "-INF" and "NaN". The decimal point is
        /// always '.', whatever the culture, which is why a comma can separate the elements.
        /// </summary>
        private object _FromStringToDouble(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    double[] values = new double[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToDouble(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToDouble(s);
        }

        /// <summary>
        /// XmlConvert writes doubles in round-trip form and uses INF, -INF and NaN, so the text
        /// parses back through _FromStringToDouble to the same value.
        /// </summary>
        private string _FromDoubleToString(object obj, bool is_array)
        {
            if (is_array)
            {
                double[] input = (double[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((double)obj);
        }

        /// <summary>
        /// This works the same way as the double parser but gives float or float[], using
        /// XmlConvert.ToSingle.
        /// </summary>
        private object _FromStringToFloat(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    float[] values = new float[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToSingle(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToSingle(s);
        }

        /// <summary>
        /// Floats are written with XmlConvert in the same culture-independent form that
        /// _FromStringToFloat reads.
        /// </summary>
        private string _FromFloatToString(object obj, bool is_array)
        {
            if (is_array)
            {
                float[] input = (float[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return string.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((float)obj);
        }

        /// <summary>
        /// For example, "-5,7" gives int[] {-5, 7}; "3.0" raises FormatException because int text
        /// allows no decimal point.
        /// </summary>
        private object _FromStringToInt(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    int[] values = new int[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToInt32(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToInt32(s);
        }

        private string _FromIntToString(object obj, bool is_array)
        {
            if (is_array)
            {
                int[] input = (int[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((int)obj);
        }

        /// <summary>
        /// Values are read as Int64, so "3000000000" succeeds here but overflows in
        /// _FromStringToInt.
        /// </summary>
        private object _FromStringToLong(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    long[] values = new long[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToInt64(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToInt64(s);
        }
        private string _FromLongToString(object obj, bool is_array)
        {
            if (is_array)
            {
                long[] input = (long[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((long)obj);
        }

        /// <summary>
        /// The range is -32768 to 32767; "40000" raises OverflowException, which is reported with
        /// code Overflow.
        /// </summary>
        private object _FromStringToShort(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    short[] values = new short[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToInt16(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToInt16(s);
        }

        private string _FromShortToString(object obj, bool is_array)
        {
            if (is_array)
            {
                short[] input = (short[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((short)obj);
        }

        /// <summary>
        /// Unsigned parsing rejects a negative value such as "-1" with OverflowException.
        /// </summary>
        private object _FromStringToUInt(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    uint[] values = new uint[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToUInt32(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToUInt32(s);
        }

        private string _FromUIntToString(object obj, bool is_array)
        {
            if (is_array)
            {
                uint[] input = (uint[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((uint)obj);
        }

        /// <summary>
        /// The range is 0 to 18446744073709551615; "-1" raises OverflowException here as well.
        /// </summary>
        private object _FromStringToULong(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    ulong[] values = new ulong[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToUInt64(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToUInt64(s);
        }

        private string _FromULongToString(object obj, bool is_array)
        {
            if (is_array)
            {
                ulong[] input = (ulong[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((ulong)obj);
        }

        /// <summary>
        /// The range is 0 to 65535; "65536" raises OverflowException.
        /// </summary>
        private object _FromStringToUShort(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    ushort[] values = new ushort[parsed.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        values[i] = XmlConvert.ToUInt16(parsed[i]);
                    }
                    return values;
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToUInt16(s);
        }

        private string _FromUShortToString(object obj, bool is_array)
        {
            if (is_array)
            {
                ushort[] input = (ushort[])obj;
                if (input.Length > 0)
                {
                    string[] parsed = new string[input.Length];
                    for (int i = 0; i < parsed.Length; ++i)
                    {
                        parsed[i] = XmlConvert.ToString(input[i]);
                    }
                    return String.Join(",", parsed);
                }
                throw new ArgumentNullException();
            }
            return XmlConvert.ToString((ushort)obj);
        }

        /// <summary>
        /// Strings need no parsing. In array form the text is split on every comma and nothing is
        /// trimmed, so "a, b" gives {"a", " b"}, and an element that held a comma when it was
        /// written comes back as two elements.
        /// </summary>
        private object _FromStringToString(string s, bool is_array)
        {
            if (is_array)
            {
                string[] parsed = s.Split(',');
                if (parsed.Length > 0)
                {
                    return parsed;
                }
                throw new ArgumentNullException();
            }
            return s;
        }

        /// <summary>
        /// Joins a string[] with commas, or casts a single value to string; a non-string obj raises
        /// InvalidCastException. An empty string[] is refused like the other array types, but a
        /// one-element array holding "" gives "".
        /// </summary>
        private string _FromStringToString(object obj, bool is_array)
        {
            if (is_array)
            {
                string[] input = (string[])obj;
                if (input.Length > 0)
                {
                    return String.Join(",", input);
                }
                throw new ArgumentNullException();
            }
            return (string)obj;
        }
    }
}
