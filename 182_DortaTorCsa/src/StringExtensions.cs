using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.FileIO;

namespace DortaTor.Csa
{
    /// <summary>
    /// Contains extensions and helper methods for the string type.
    /// </summary>
    public static class StringExtensions
    {
        #region Common Operations

        /// <summary>
        /// A helper extension to the <see cref="string.Format(IFormatProvider,string,object[])"/> method that contains frequently used parameters.
        /// This method uses <see cref="CultureInfo.CurrentCulture"/> for the <see cref="IFormatProvider"/> parameter.
        /// </summary>
        /// <param name="format">The message format string.</param>
        /// <param name="args">The list of all args. You can refer to index 0, 1 ... etc. of the args. Usually between a {} pair.</param>
        /// <returns>string.Format(CultureInfo.CurrentCulture, format, args);</returns>
        public static string FormatCurrent(this string format, params object[] args)
        {
            // The current culture decides number and date text, so the output can vary by machine,
            // for example "1.5" or "1,5".
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// A helper extension to the <see cref="string.Format(IFormatProvider,string,object[])"/> method that contains frequently used parameters.
        /// This method uses <see cref="CultureInfo.InvariantCulture"/> for the <see cref="IFormatProvider"/> parameter.
        /// </summary>
        /// <param name="format">The message format string.</param>
        /// <param name="args">The list of all args. You can refer to index 0, 1 ... etc. of the args. Usually between a {} pair.</param>
        /// <returns>string.Format(CultureInfo.InvariantCulture, format, args);</returns>
        public static string FormatInvariant(this string format, params object[] args)
        {
            // Culture-independent: 1.5 always formats as "1.5", which suits text that is stored or
            // parsed later.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Converts from CamelCase to Title Case.
        /// </summary>
        /// <param name="camel">A string in Camel Case.</param>
        /// <returns>The string in Title Case.</returns>
        public static string CamelToTitleCase(this string camel)
        {
            // Each match is one or more capitals followed by non-capitals, and a space is put
            // before it. A run of capitals stays together. "CamelToTitleCase" gives "Camel To
            // Title Case", "XMLFile" stays "XMLFile", and in "parseXML" only "XML" is split off,
            // giving "parse XML". Trim drops the leading space added before the first match. A
            // null input throws.
            return Regex.Replace(camel, "([A-Z]+[^A-Z]*)", " $1", RegexOptions.Compiled).Trim();
        }

        /// <summary>
        /// Adds quotation marks around a string.
        /// </summary>
        /// <param name="value">The string to quote.</param>
        /// <param name="quotechar">The character to use to quote the string.</param>
        /// <returns>The quoted string.</returns>
        /// <remarks>This results in an unnecessary allocation if the string is already null.</remarks>
        public static string Quote(this string? value, char quotechar = '"')
        {
            // A null value becomes empty, so the result is just two quote characters.
            return string.Concat(quotechar.ToString(), value ?? string.Empty, quotechar.ToString());
        }

        /// <summary>
        /// Removes a quotation character from both ends of a string.
        /// </summary>
        /// <param name="value">The string to unquote.</param>
        /// <param name="quotechar">The character to use to unquote the string.</param>
        /// <returns>The unquoted string.</returns>
        public static string? UnQuote(this string? value, char quotechar = '"')
        {
            // Trim removes every repeated quote character at each end, and does so even when only
            // one end has one. "\"\"a\"" gives "a" and "\"a" gives "a". Null and "" are returned
            // unchanged.
            return !string.IsNullOrEmpty(value) ? value.Trim(quotechar) : value;
        }

        #endregion

        #region Method Wrappers

        // These methods are mostly here to make ostensibly foreign code more familiar in this code base.

        /// <summary>
        /// Returns true if this string is equal to another, ignoring case.
        /// </summary>
        /// <param name="instance">The string to compare.</param>
        /// <param name="compareTo">A string to compare this string to.</param>
        /// <returns>true if this string is equal to another string, ignoring case, otherwise false.</returns>
        public static bool EqualsIgnoreCase(this string instance, string? compareTo)
        {
            // Ordinal, culture-free comparison. Like the other wrappers in this region it calls an
            // instance method, so a null instance throws NullReferenceException, while a null
            // compareTo just returns false.
            return instance.Equals(compareTo, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true if this string is ordinally equal to another case sensitively.
        /// </summary>
        /// <param name="instance">The string to compare.</param>
        /// <param name="compareTo">A string to compare this string to.</param>
        /// <returns>true if this string is equal to another string ordinally, case sensitively, otherwise false.</returns>
        public static bool EqualsOrdinal(this string instance, string? compareTo)
        {
            return instance.Equals(compareTo, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true if this string is ordinally equal to another.
        /// </summary>
        /// <param name="instance">The string to compare.</param>
        /// <param name="compareTo">A string to compare this string to.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>true if this string is equal to another string ordinally, otherwise false.</returns>
        public static bool EqualsOrdinal(this string instance, string? compareTo, bool ignoreCase)
        {
            return instance.Equals(compareTo, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true if this string starts with the specified value.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="compareTo">A string to look for at the beginning of this instance.</param>
        /// <returns>true if <paramref name="compareTo"/> matches the beginning of this string ordinally, otherwise false.</returns>
        public static bool StartsWithOrdinal(this string instance, string compareTo)
        {
            // An empty compareTo always matches.
            return instance.StartsWith(compareTo, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true if this string starts with the specified value.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="compareTo">A string to look for at the beginning of this instance.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>true if <paramref name="compareTo"/> matches the beginning of this string ordinally, otherwise false.</returns>
        public static bool StartsWithOrdinal(this string instance, string compareTo, bool ignoreCase)
        {
            return instance.StartsWith(compareTo, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true if this string ends with the specified value.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="compareTo">A string to look for at the end of this instance.</param>
        /// <returns>true if <paramref name="compareTo"/> matches the end of this string ordinally, otherwise false.</returns>
        public static bool EndsWithOrdinal(this string instance, string compareTo)
        {
            return instance.EndsWith(compareTo, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true if this string ends with the specified value.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="compareTo">A string to look for at the end of this instance.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>true if <paramref name="compareTo"/> matches the end of this string ordinally, otherwise false.</returns>
        public static bool EndsWithOrdinal(this string instance, string compareTo, bool ignoreCase)
        {
            return instance.EndsWith(compareTo, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified string within this string ordinally.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string, otherwise -1.</returns>
        public static int IndexOfOrdinal(this string instance, string value)
        {
            return instance.IndexOf(value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified string within this string ordinally.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string, otherwise -1.</returns>
        public static int IndexOfOrdinal(this string instance, string value, bool ignoreCase)
        {
            return instance.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified string within this string ordinally, starting from an index and moving toards the
        /// end of the string.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string after (or at) startIndex, otherwise -1.</returns>
        public static int IndexOfOrdinal(this string instance, string value, int startIndex)
        {
            // A startIndex greater than the string length throws ArgumentOutOfRangeException.
            return instance.IndexOf(value, startIndex, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified string within this string ordinally, starting from an index and moving toards the
        /// end of the string.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string after (or at) startIndex, otherwise -1.</returns>
        public static int IndexOfOrdinal(this string instance, string value, int startIndex, bool ignoreCase)
        {
            return instance.IndexOf(value, startIndex, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified string within this string ordinally, starting from an index and moving toards the
        /// end of the string, but stops looking after a certain number of characters.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <param name="count">The number of characters to look through in this string.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within the substring specified by 
        /// <paramref name="startIndex"/> and <paramref name="count"/>, otherwise -1.</returns>
        public static int IndexOfOrdinal(this string instance, string value, int startIndex, int count)
        {
            // The search covers count characters from startIndex. startIndex 2 with count 3 looks
            // at indices 2 to 4.
            return instance.IndexOf(value, startIndex, count, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified string within this string ordinally, starting from an index and moving toards the
        /// end of the string, but stops looking after a certain number of characters.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <param name="count">The number of characters to look through in this string.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within the substring specified by
        /// <paramref name="startIndex"/> and <paramref name="count"/>, otherwise -1.</returns>
        public static int IndexOfOrdinal(this string instance, string value, int startIndex, int count, bool ignoreCase)
        {
            return instance.IndexOf(value, startIndex, count, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the last occurrence of the specified string within this string ordinally.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string, otherwise -1.</returns>
        public static int LastIndexOfOrdinal(this string instance, string value)
        {
            return instance.LastIndexOf(value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the last occurrence of the specified string within this string ordinally.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string, otherwise -1.</returns>
        public static int LastIndexOfOrdinal(this string instance, string value, bool ignoreCase)
        {
            return instance.LastIndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the last occurrence of the specified string within this string ordinally, starting from an index and moving towards the
        /// beginning of the string.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string before (or at) startIndex, otherwise -1.</returns>
        public static int LastIndexOfOrdinal(this string instance, string value, int startIndex)
        {
            // Searches backward, so only matches that end at or before startIndex are found.
            return instance.LastIndexOf(value, startIndex, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the last occurrence of the specified string within this string ordinally, starting from an index and moving towards the
        /// beginning of the string.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within this string before (or at) startIndex, otherwise -1.</returns>
        public static int LastIndexOfOrdinal(this string instance, string value, int startIndex, bool ignoreCase)
        {
            return instance.LastIndexOf(value, startIndex, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the last occurrence of the specified string within this string ordinally, starting from an index and moving towards the
        /// beginning of the string, but stops looking after a certain number of characters.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <param name="count">The number of characters to look through in this string.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within the substring specified by 
        /// <paramref name="startIndex"/> and <paramref name="count"/>, otherwise -1.</returns>
        public static int LastIndexOfOrdinal(this string instance, string value, int startIndex, int count)
        {
            // count runs backward from startIndex. startIndex 9 with count 4 searches indices 6 to
            // 9.
            return instance.LastIndexOf(value, startIndex, count, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the zero-based index of the last occurrence of the specified string within this string ordinally, starting from an index and moving towards the
        /// beginning of the string, but stops looking after a certain number of characters.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="value">A string to look for within this instance.</param>
        /// <param name="startIndex">A zero based index to start looking from.</param>
        /// <param name="count">The number of characters to look through in this string.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The zero-based index if <paramref name="value"/> was found within the substring specified by
        /// <paramref name="startIndex"/> and <paramref name="count"/>, otherwise -1.</returns>
        public static int LastIndexOfOrdinal(this string instance, string value, int startIndex, int count, bool ignoreCase)
        {
            return instance.LastIndexOf(value, startIndex, count, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns a value indicating whether or not this instance contains a specific substring.
        /// </summary>
        /// <param name="instance">The string to check.</param>
        /// <param name="compareTo">The substring to look for.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>true if <paramref name="compareTo"/> is found within this string ordinally, otherwise false.</returns>
        public static bool Contains(this string instance, string compareTo, bool ignoreCase)
        {
            // With ignoreCase false this behaves like the built-in ordinal Contains. With true it
            // uses OrdinalIgnoreCase, not culture rules.
            return instance.IndexOfOrdinal(compareTo, ignoreCase) >= 0;
        }

        #endregion

        #region Miscellaneous Helpers

        /// <summary>
        /// Returns the specified value if it is not null, otherwise string.Empty.
        /// </summary>
        /// <param name="instance">A string.</param>
        /// <returns>The specified value if it is not null, otherwise string.Empty.</returns>
        /// <remarks>This results in an unnecessary allocation if the string is already null.</remarks>
        public static string EnsureNotNull(this string? instance)
        {
            return instance ?? string.Empty;
        }

        /// <summary>
        /// Appends one or more underscores and a unique count to the end of a string to ensure its uniqueness.
        /// </summary>
        /// <param name="value">The string to check for uniqueness.</param>
        /// <param name="otherValues">An enumerable of strings that should not match the appended <paramref name="value"/>.</param>
        /// <param name="ignoreCase">true to ignore case when comparing, otherwise false.</param>
        /// <returns>The original <paramref name="value"/> if it is unique within <paramref name="otherValues"/>, otherwise
        /// a new <see cref="string"/> with one or moure underscores and a unique number.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="value"/> or <paramref name="otherValues"/> is null.</exception>
        public static string EnsureUniqueUsingUnderscoreCount(this string value, IEnumerable<string> otherValues, bool ignoreCase = false)
        {
            // Both checks run before any enumeration, so a null argument fails at once.
            value.AssertNotNull(nameof(value));
            otherValues.AssertNotNull(nameof(otherValues));

            // The same comparer decides both whether value is already free and which numbered
            // candidate is free.
            var comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

            // Candidates are value, value_1, value_2 and so on, and the first one absent from
            // otherValues wins. Only one underscore and number is ever appended. With "Pump" and
            // others { "Pump", "Pump_1" } the result is "Pump_2". otherValues is enumerated again
            // for each candidate, so a lazy sequence is rerun every time.
            return Enumerable.Range(0, int.MaxValue).Select(i => i == 0 ? value : value + "_" + i)
                .FirstOrDefault(s => !otherValues.Contains(s, comparer));
        }

        /// <summary>
        /// Concatenates a number of strings together, separating them with <see cref="Environment.NewLine"/>, ignoring empty, whitespace, or null
        /// strings, and returning null if all strings are whitespace or empty.
        /// </summary>
        /// <param name="instance">The "original" string to concatenate to.</param>
        /// <param name="lines">The strings to concatenate to <paramref name="instance"/>.</param>
        /// <returns>A string composed of <paramref name="instance"/> and any number of <paramref name="lines"/> separated by new lines.
        /// Any whitespace or empty strings will be ignored and not include an empty new line. If all strings are empty or whitespace,
        /// null will be returned.</returns>
        public static string? ConcatenateWithNewLines(this string? instance, params string[]? lines)
        {
            // Null and empty instance are treated the same.
            var text = string.IsNullOrEmpty(instance) ? string.Empty : instance;

            if(lines != null)
            {
                // instance always comes first. Null, empty and whitespace-only entries are
                // dropped. ("a", "", null, "b") gives "a", a new
                // line, then "b".
                var values = new[] { text }.Concat(lines).Where(l => !string.IsNullOrWhiteSpace(l));
                text = string.Join(Environment.NewLine, values);
            }

            // Never returns an empty string: if nothing is left, the result is null.
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }

        /// <summary>
        /// Gets the values of a CSV document, skipping empty values, removing trailing comma, and trimming whitespace.
        /// </summary>
        /// <param name="text">The text of the CSV file.</param>
        /// <returns>All non-empty values of the CSV file.</returns>
        public static IEnumerable<string[]> GetCsvValues(this string text)
        {
            return text.GetCsvValues(true);
        }

        /// <summary>
        /// Gets the values of a CSV document and optionally removes trailing comma and trimming whitespace.
        /// </summary>
        /// <param name="text">The text of the CSV file. This parameter cannot be null.</param>
        /// <param name="trimWhitespace">Removes whitespace from beginning and end of each value.</param>
        /// <returns>All values of the CSV file.</returns>
        public static IEnumerable<string[]> GetCsvValues(this string text, bool trimWhitespace)
        {
            // The whole text is parsed into a list before returning. A lazy result would read from
            // the StringReader after the using block had disposed it.
            text.AssertNotNull(nameof(text));

            using var stringReader = new StringReader(text);
            // Quoted fields may contain the delimiter: a,"b,c" yields two fields, a and b,c.
            var parser = new TextFieldParser(stringReader)
            {
                HasFieldsEnclosedInQuotes = true,
                TrimWhiteSpace = trimWhitespace,
                Delimiters = new[] { "," }
            };

            var lines = new List<string[]>();

            // ReadFields returns null at end of input, and the pattern stops the loop there. A
            // badly quoted line makes TextFieldParser throw MalformedLineException.
            while(parser.ReadFields() is { } fields)
            {
                lines.Add(fields);
            }

            return lines;
        }

        /// <summary>
        /// Gets the flattened lines of a CSV document, skipping empty values, removing trailing comma, and trimming whitespace.
        /// </summary>
        /// <param name="records">The records gathered from running GetCsvValues on the CSV file contents.</param>
        /// <returns>All non-empty lines of the CSV file.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="records"/> is null.</exception>
        public static IEnumerable<string> FlattenCsvLines(this IEnumerable<string[]> records)
        {
            // Checked eagerly here because the overload called next is an iterator and runs
            // nothing until it is enumerated.
            records.AssertNotNull(nameof(records));

            return records.FlattenCsvLines(true);
        }

        /// <summary>
        /// Gets all values on each line of a CSV document.
        /// </summary>
        /// <param name="records">The records gathered from running GetCsvValues on the CSV file contents.</param>
        /// <param name="skipEmptyEntries">true to ignore empty entries, otherwise false.</param>
        /// <returns>All lines of the CSV file.</returns>
        public static IEnumerable<string> FlattenCsvLines(this IEnumerable<string[]> records, bool skipEmptyEntries)
        {
            // This is an iterator: nothing runs until enumeration, and each enumeration walks
            // records again. Skipping uses IsNullOrWhiteSpace, so "  " is dropped even when values
            // were not trimmed.
            if(skipEmptyEntries)
            {
                foreach(var recordArray in records)
                {
                    foreach(var field in recordArray)
                    {
                        if(!string.IsNullOrWhiteSpace(field))
                        {
                            yield return field;
                        }
                    }
                }
            }
            else
            {
                foreach(var recordArray in records)
                {
                    foreach(var field in recordArray)
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the values of a CSV document, skipping empty values, removing trailing comma, and trimming whitespace.
        /// </summary>
        /// <param name="text">The text of the CSV file.</param>
        /// <returns>All non-empty values of the CSV file.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="text"/> is null.</exception>
        public static IEnumerable<string> GetFlatCsvValues(this string text)
        {
            text.AssertNotNull(nameof(text));

            // Trims values and drops empty ones. For example " a, ,b " yields "a" and "b".
            return text.GetFlatCsvValues(true, true);
        }

        /// <summary>
        /// Gets the values of a CSV document and optionally removes trailing comma and trimming whitespace.
        /// </summary>
        /// <param name="text">The text of the CSV file.</param>
        /// <param name="trimWhitespace">Removes whitespace from beginning and end of each value.</param>
        /// <param name="skipEmptyEntries">true to ignore empty entries, otherwise false.</param>
        /// <returns>All values of the CSV file.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="text"/> is null.</exception>
        public static IEnumerable<string> GetFlatCsvValues(this string text, bool trimWhitespace, bool skipEmptyEntries)
        {
            text.AssertNotNull(nameof(text));

            // GetCsvValues parses the whole text right away. Only the flattening is deferred.
            return text.GetCsvValues(trimWhitespace).FlattenCsvLines(skipEmptyEntries);
        }

        /// <summary>
        /// Generates a <see cref="Regex"/> from a string with wildcards.
        /// </summary>
        /// <param name="csvWildcard">The string to generate a <see cref="Regex"/> for.</param>
        /// <param name="options">Regex options to use when creating the regular expression, i.e. <see cref="RegexOptions.IgnoreCase"/>.</param>
        /// <returns>A regular expression that will match all items with a wildcard in the same manner as CSV.</returns>
        public static Regex GetRegexFromCsv(this string csvWildcard, RegexOptions options = RegexOptions.IgnoreCase)
        {
            // Null and empty patterns both throw here, before any parsing.
            csvWildcard.AssertNotNullOrEmpty(nameof(csvWildcard));

            // Each comma-separated entry, trimmed and non-blank, becomes one alternative. "Pump*,
            // *Valve" becomes "^(?:Pump).*$|^.*(?:Valve)$".
            var regToMatch = csvWildcard.GetFlatCsvValues().Select(s =>
            {
                // Text between stars is escaped, so ".", "?" and "[" match literally; only "*" is
                // a wildcard. Empty pieces from leading, trailing or doubled stars stay empty, so
                // the join leaves just ".*" there.
                var splitOnStars = s.Trim().Split('*').Select(s2 => string.IsNullOrEmpty(s2) ? s2 : "(?:" + Regex.Escape(s2) + ")");
                // Each alternative is anchored on its own. Without the anchors, "Pump*" would also
                // match "MyPump2".
                return "^" + string.Join(".*", splitOnStars) + "$";
            });

            // Matching ignores case by default. Pass RegexOptions.None for case-sensitive
            // matching.
            return new Regex(string.Join("|", regToMatch), options);
        }

        private static readonly Regex SingleStarSplitter = new Regex(@"[^\*]+(?:[\*]{2}[^\*]*)*");

        #endregion
    }
}
