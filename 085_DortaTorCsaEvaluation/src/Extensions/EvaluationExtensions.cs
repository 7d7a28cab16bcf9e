using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Extensions
{
    /// <summary>
    /// Helpers of the evaluation core for text, lists and device parameters.
    /// </summary>
    public static class EvaluationExtensions
    {
        /// <summary>
        /// Ends a sentence with a period: "Reads the part" becomes "Reads the part."; null becomes "".
        /// </summary>
        public static string FixPeriod(this string text)
        {
            var trimmed = (text ?? string.Empty).TrimEnd();
            return trimmed.Length == 0 || trimmed.EndsWith(".", StringComparison.Ordinal) ? trimmed : trimmed + ".";
        }

        /// <summary>
        /// Parses digits of base 2, 8, 10 or 16 (no prefix) into an integral type.
        /// </summary>
        public static T ParseFromBase<T>(this string digits, int numberBase)
        {
            if (string.IsNullOrWhiteSpace(digits))
            {
                throw new FormatException("No digits");
            }

            BigInteger value = BigInteger.Zero;
            foreach (var c in digits.Trim())
            {
                int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : int.MaxValue;
                if (digit >= numberBase)
                {
                    throw new FormatException($"'{c}' is not a digit of base {numberBase}");
                }

                value = value * numberBase + digit;
            }

            if (typeof(T) == typeof(BigInteger))
            {
                return (T)(object)value;
            }

            return (T)Convert.ChangeType(value.ToString(CultureInfo.InvariantCulture), typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets every element of an array to one value.
        /// </summary>
        public static void Fill<T>(this T[] array, T value)
        {
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }

        /// <summary>
        /// Any() that answers false for a null sequence.
        /// </summary>
        public static bool AnyOrDefault<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        /// <summary>
        /// Any(predicate) that answers false for a null sequence.
        /// </summary>
        public static bool AnyOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source != null && source.Any(predicate);
        }

        /// <summary>
        /// Moves an item one place towards the start of the list (up = true) or the end; an item at that end stays.
        /// </summary>
        public static void MoveItemInList<T>(this List<T> list, T item, bool up)
        {
            var index = list.IndexOf(item);
            var newIndex = up ? index - 1 : index + 1;
            if (index < 0 || newIndex < 0 || newIndex >= list.Count)
            {
                return;
            }

            list.RemoveAt(index);
            list.Insert(newIndex, item);
        }

        /// <summary>
        /// Moves an item of the list to a position, clamped to the list.
        /// </summary>
        public static void SetItemPositionIndex<T>(this List<T> list, T item, int newIndex)
        {
            if (!list.Remove(item))
            {
                return;
            }

            list.Insert(Math.Max(0, Math.Min(newIndex, list.Count)), item);
        }
    }
}
