/*
 * Parses and formats InputRange values written as "min, max, type". FromString splits the text on
 * top-level commas, looks up the type keyword, and passes the two bounds to a generic helper that
 * converts them with that type's TypeDescriptor converter. A missing piece, or an
 * ArgumentNullException or NotSupportedException raised along the way, ends in a FormatException
 * whose message depends on which case was hit. ToString leaves the format to the instance's own
 * ToString.
 */
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace DortaTor.Csa.StringConverters
{
    public class InputRangeStringConverter : IStringConverter
    {
        /// <summary>
        /// Matches a comma only when no closing parenthesis or brace follows before an opening one,
        /// and an even number of double quotes follows, so commas inside (), {} or a quoted string
        /// do not split the text.
        /// </summary>
        private Regex regExPropertyValueSplitter = new Regex(",(?![^()]*\\))(?![^{}]*})(?=(?:[^\"]|\"[^\"]*\")*$)");
        private InputRange<double> example = new InputRange<double>(0, 10);

        /// <summary>
        /// Keys are compared ignoring case, so "Double" and "INTEGER" are accepted; each keyword
        /// maps to the numeric type used to build the range.
        /// </summary>
        private Dictionary<string, Type> supportedTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase){
            {"double", typeof(double)},
            {"integer", typeof(int)},
            {"decimal", typeof(decimal)}
        };

        public Type TargetType
        {
            get
            {
                // Returns the open generic type, so the converter stands for every InputRange<T>
                // rather than one closed type.
                return typeof(InputRange<>);
            }
        }

        public string ExampleFormat
        {
            get
            {
                return example.ToString();
            }
        }

        public object FromString(string serialized)
        {
            serialized.AssertNotNull(nameof(serialized));
            string errorMessage = "Invalid Format(min, max, type) , Example format: 0, 10, double";

            try
            {
                // Spaces around each piece are trimmed (spaces only, not tabs); for example "0,
                // 10, double" becomes ["0", "10", "double"].
                List<string> inputs = regExPropertyValueSplitter.Split(serialized).Select(v => v.Trim(' ')).ToList();
                string minVal = inputs.FirstOrDefault();
                string maxVal = inputs.ElementAtOrDefault(1);
                string typeVal = inputs.ElementAtOrDefault(2);

                // When any of the three pieces is missing or empty this block is skipped and the
                // method falls through to the FormatException with the default message; pieces
                // beyond the third are ignored.
                if (!string.IsNullOrEmpty(minVal) && !string.IsNullOrEmpty(maxVal) && !string.IsNullOrEmpty(typeVal))
                {
                    if (!this.supportedTypes.TryGetValue(typeVal, out Type givenType))
                    {
                        // Thrown so that the catch below can switch to the invalid-type message.
                        throw new NotSupportedException(" Input Range parameter of type " + typeVal + " is not supported");
                    }

                    // The chosen helper returns its InputRange<T> boxed as object.
                    return (givenType == typeof(double)) ? new InputRangeHelper<double>().GenerateInputRange(minVal, maxVal) :
                        (givenType == typeof(int)) ? new InputRangeHelper<int>().GenerateInputRange(minVal, maxVal) :
                        (givenType == typeof(decimal)) ? new InputRangeHelper<decimal>().GenerateInputRange(minVal, maxVal) :
                        null;
                }
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException from parsing or from building the range switches to a
                // message that shows ExampleFormat; exception types not caught here propagate
                // unchanged.
                errorMessage = "Invalid format, Use format e.g. " + this.ExampleFormat;
            }
            catch (NotSupportedException)
            {
                errorMessage = "Invalid Type, Use valid type: double or decimal e.g. " + this.ExampleFormat;
            }

            // Reached after either catch, or when a piece was missing and nothing was returned.
            throw new FormatException(errorMessage);
        }

        public string ToString(object instance)
        {
            instance.AssertNotNull(nameof(instance));
            return instance.ToString();
        }

        /// <summary>
        /// A generic helper lets each numeric type be converted and built with its own T; the
        /// constraints are what InputRange&lt;T&gt; is given here.
        /// </summary>
        private class InputRangeHelper<T> where T : IComparable<T>, IEquatable<T>
        {
            public InputRange<T> GenerateInputRange(string minString, string maxString)
            {
                var typeConverter = TypeDescriptor.GetConverter(typeof(T));

                T minVal = (T)typeConverter.ConvertFromString(minString);
                T maxVal = (T)typeConverter.ConvertFromString(maxString);

                // Min and max are passed in the order written; nothing here checks that min is not
                // above max.
                return new InputRange<T>(minVal, maxVal);
            }
        }
    }
}
