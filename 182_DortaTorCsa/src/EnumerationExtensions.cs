/*
 * Extension methods over sequences: lazy Append and Prepend that yield the source items around
 * extra elements, ForEach loops that stop at the first item an optional until predicate accepts,
 * Cartesian products built by repeatedly extending a set of partial combinations, and fixed-size
 * chunking. Append, Prepend and GetChunks are iterators, so their argument checks run only when
 * enumeration starts, not at the call. FileSystem uses the ForEach overloads to walk arrays of
 * files and directories.
 */
namespace DortaTor.Csa
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class EnumerationExtensions
    {
        /// <summary>
        /// Yields every source item and then the single element. The source is enumerated again
        /// each time the result is enumerated.
        /// </summary>
        [Obsolete("Method obsolete with addition of Append method to System.Linq.Enumerable in .NET 4.7.1+. Use Enumerable.Append() instead.")]
        public static IEnumerable<T> Append<T>(this IEnumerable<T> enumerable, T element)
        {
            enumerable.AssertNotNull(nameof(enumerable));

            foreach (T item in enumerable)
            {
                yield return item;
            }

            yield return element;
        }

        /// <summary>
        /// A null elements array is treated as empty, so the result is then just the source items.
        /// </summary>
        public static IEnumerable<T> Append<T>(this IEnumerable<T> enumerable, params T[] elements)
        {
            enumerable.AssertNotNull(nameof(enumerable));

            foreach (T item in enumerable)
            {
                yield return item;
            }

            if(elements != null)
            {
                foreach (T element in elements)
                {
                    yield return element;
                }
            }
        }

        [Obsolete("Method obsolete with addition of Prepend method to System.Linq.Enumerable in .NET 4.7.1+. Use Enumerable.Prepend() instead.")]
        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> enumerable, T element)
        {
            enumerable.AssertNotNull(nameof(enumerable));
            yield return element;

            foreach (T item in enumerable)
            {
                yield return item;
            }
        }

        /// <summary>
        /// The extra elements come first in array order, then the source, and a null array adds
        /// nothing. Example: {3,4}.Prepend(1,2) yields 1, 2, 3, 4.
        /// </summary>
        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> enumerable, params T[] elements)
        {
            enumerable.AssertNotNull(nameof(enumerable));

            if(elements != null)
            {
                foreach (T element in elements)
                {
                    yield return element;
                }
            }

            foreach (T item in enumerable)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Finds the first entry that value.EqualsIgnoreCase accepts and returns its position
        /// through Collection.IndexOf. When nothing matches, FirstOrDefault gives null, so the
        /// result is the index of a null entry if there is one, otherwise -1.
        /// </summary>
        public static int IndexOfIgnoreCase(this Collection<string> instance, string value)
        {
            instance.AssertNotNull(nameof(instance));

            if(value == null)
            {
                return instance.IndexOf(null);
            }

            return instance.IndexOf(instance.FirstOrDefault(value.EqualsIgnoreCase));
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action, Func<T, bool> until = null)
        {
            source.AssertNotNull(nameof(source));
            action.AssertNotNull(nameof(action));

            foreach (T item in source)
            {
                // The predicate is checked before the action, so the item that triggers the stop
                // never reaches the action. A null predicate means every item is processed.
                if (until?.Invoke(item) == true)
                {
                    break;
                }

                action(item);
            }
        }

        /// <summary>
        /// The index starts at 0 and advances only after the action runs. Example: until (i, _)
        /// =&gt; i == 2 over a, b, c runs the action for (0,a) and (1,b) and stops at c.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<int, T> action, Func<int, T, bool> until = null)
        {
            source.AssertNotNull(nameof(source));
            action.AssertNotNull(nameof(action));

            int i = 0;
            foreach (T item in source)
            {
                if(until?.Invoke(i, item) == true)
                {
                    break;
                }

                action(i++, item);
            }
        }

        public static IEnumerable<T> WithReset<T>(this IEnumerable<T> toWrap, Action resetAction)
        {
            return new ActionResetEnumerable<T>(toWrap, resetAction);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "CartesianProduct is an enumeration of the sequence combinations, which in turn are enumerations")]
        public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences)
        {
            // The seed is one empty combination. An empty list of sequences therefore yields
            // exactly one empty combination, while any empty input sequence yields no
            // combinations.
            IEnumerable<IEnumerable<T>> emptyProduct = new[] { Enumerable.Empty<T>() };

            // Each step pairs every partial combination with every item of the next sequence,
            // appending the item at the end. Example: {1,2} then {a,b} gives (1,a), (1,b), (2,a),
            // (2,b). The result is deferred and is recomputed on each enumeration.
            return sequences.Aggregate(
                emptyProduct,
                (accumulator, sequence) =>
                    from accseq in accumulator
                    from item in sequence.ToArray()
                    select accseq.Concat(new[] { item }));
        }

        /// <summary>
        /// Builds the same product as CartesianProduct, but a loop rewraps the query once per
        /// sequence instead of using Aggregate. The nested queries stay deferred until enumerated.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> NewCartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences)
        {
            IEnumerable<IEnumerable<T>> product = new[] { Enumerable.Empty<T>() };
            foreach(var sequence in sequences)
            {
                product = from accseq in product
                          from item in sequence.ToArray()
                          select accseq.Concat(new[] { item });
            }

            return product;
        }

        public static IEnumerable<IEnumerable<T>> GetChunks<T>(this IEnumerable<T> enumerable, int chunkSize)
        {
            enumerable.AssertNotNull(nameof(enumerable));
            chunkSize.AssertGreaterThan(0, nameof(chunkSize));

            // Each full chunk is yielded and then replaced by a new list, so callers can keep
            // earlier chunks without later elements being added to them.
            var chunk = new List<T>(chunkSize);
            foreach (var element in enumerable)
            {
                chunk.Add(element);
                if(chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }

            // A trailing partial chunk is still returned. Example: 5 items with chunkSize 2 give
            // chunks of 2, 2 and 1, and an empty source gives no chunks.
            if (chunk.Any())
            {
                yield return chunk;
            }
        }
    }
}
