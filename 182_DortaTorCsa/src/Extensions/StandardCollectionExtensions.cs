using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DortaTor.Csa.Extensions
{
    /// <summary>
    /// Provides extension methods supporting common collections (IList, IEnumerable, etc)..
    /// </summary>
    public static class StandardCollectionExtensions
    {
        /// <summary>
        /// Removes all items from a collection that meet a specified condition.
        /// </summary>
        /// <typeparam name="T">The type of the collection to remove items from.</typeparam>
        /// <param name="collection">This collection of items</param>
        /// <param name="functionCondition">A function that determines the condition to remove</param>
        public static void RemoveAll<T>(this IList<T> collection, Func<T, bool> functionCondition)
        {
            // Iterating backward keeps the indices still to be visited valid after each RemoveAt.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                T item = collection[i];

                if (functionCondition(item))
                {
                    // remove the item in place
                    collection.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Appends a collection of items to the end of an existing collection.
        /// </summary>
        /// <typeparam name="T">The type of the collection to combine</typeparam>
        /// <param name="collection">This collection, used the base collection that items should be appended to</param>
        /// <param name="itemsToAdd">A collection of items to append to this collection by reference</param>
        public static void AddRange<T>(this IList<T> collection, IList<T> itemsToAdd)
        {
            itemsToAdd.ForEach(i => collection.Add(i));
        }

        /// <summary>
        /// Sorts the given string sequence by alphanumeric sequence, e.g. Bird Dog Ant2 Ant1 Ant33 would be sorted into Ant1, Ant2, Ant33, Bird, Dog.
        /// </summary>
        /// <param name="collection">This collection of items</param>
        /// <param name="keySelector">The selector function to determine the order of the item in the character string</param>
        /// <returns>Collection sorted with respect to the reference sequence</returns>
        public static IOrderedEnumerable<T> SortByAlphaNumeric<T>(this IEnumerable<T> collection, Func<T, string> keySelector)
        {    
            // Get max length of integer within the strings across the collection
            var maxLength = collection
                .SelectMany(s => NumericPattern.Matches(keySelector(s)).OfType<Match>())
                .Max(s => (int?)s.Value.Length) ?? 0;
            
            // collection is ordered by alphanumeric value, where each value was determined
            // by the max string length determined above.
            return collection
                .OrderBy(s => NumericPattern.Replace(keySelector(s), match => match.Value.PadLeft(maxLength, '0')));
        }

        /// <summary>
        /// Declared after its users, but static readonly fields initialize before any static method
        /// of the class runs.
        /// </summary>
        private static readonly Regex NumericPattern = new Regex(@"\d+");
    }
}
