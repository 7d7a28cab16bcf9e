namespace DortaTor.Csa.Numerics
{
    using Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The array extensions generic extensions.
    /// </summary>
    public static class ArrayExtensions
    {
        #region Static Fields

        /// <summary>
        ///   Lookup table of the parity of each 4-bit value.
        /// </summary>
        private static readonly int[] ParityLookup = 
        {
            0, 1, 1, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0, 1, 1, 0
        };

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// XOR on all elements in the array
        /// </summary>
        /// <param name="toCalc">
        /// The to Calc.
        /// </param>
        /// <returns>
        /// 1 if there are an odd number of 1's in the array, 0 otherwise
        /// </returns>
        public static int GetOddParity(this byte[] toCalc)
        {
            // Folds each byte's parity with XOR, so an empty array yields 0; the result is 1 only
            // when the total count of set bits is odd.
            return toCalc.Aggregate(0, (a, b) => a ^ GetOddParity(b));
        }

        /// <summary>
        /// The fill.
        /// </summary>
        /// <param name="array">
        /// The array.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        public static void Fill(this byte[] array, byte value, int offset)
        {
            if (array == null) throw new ArgumentNullException("array");

            // The first 32 bytes are written one at a time, then each block copy doubles the
            // filled prefix, so a 1000-byte fill takes 32 writes and five copies.
            int copyLength = 32;

            int currentIndex = offset;

            int endIndex = Math.Min(offset + copyLength, array.Length);
            while (currentIndex < endIndex)
            {
                array[currentIndex++] = value;
            }

            endIndex = array.Length;
            while (currentIndex < endIndex)
            {
                // Copies from the start of the filled region, which always holds at least as many
                // filled bytes as copyLength, so the source never overlaps unfilled data.
                Buffer.BlockCopy(array, offset, array, currentIndex, Math.Min(copyLength, (endIndex - currentIndex)));
                currentIndex += copyLength;
                copyLength *= 2;
            }
        }

        /// <summary>
        /// Initialize Array content from an offset
        /// </summary>
        /// <param name="array">
        /// Reference to Initialized Array
        /// </param>
        /// <param name="value">
        /// New Array Default Value
        /// </param>
        /// <param name="offset">
        /// Offset to begin filling array at
        /// </param>
        public static void Fill(this Array array, object value, int offset)
        {
            Fill(array, value, offset, array.Length - offset);
        }

        /// <summary>
        /// Sets every element from offset to the end of the array to value.
        /// </summary>
        public static void Fill<T>(this T[] array, T value, int offset)
        {
            if (array == null) throw new ArgumentNullException("array");

            for (int i = offset; i < array.Length; i++)
            {
                array[i] = value;
            }
        }

        public static void Fill(this Array array, object value, int offset, int count)
        {
            array.AssertNotNull(nameof(array));
            // An empty array accepts only an offset of 0, and then nothing is written.
            offset.AssertInRange(0, array.Length > 0 ? array.Length - 1 : 0, nameof(offset));
            count.AssertGreaterThanOrEqualTo(0, nameof(count));

            int copyLength = 32;

            int currentIndex = offset;

            // The seed is limited to count elements and to the array end, so a count under 32 is
            // written entirely by SetValue.
            int endIndex = Math.Min(offset + Math.Min(copyLength, count), array.Length);
            while (currentIndex < endIndex)
            {
                array.SetValue(value, currentIndex++);
            }

            endIndex = Math.Min(offset + count, array.Length);
            while (currentIndex < endIndex)
            {
                // The source begins at offset and the filled prefix doubles each pass, so the copy
                // source is always already filled.
                Array.Copy(array, offset, array, currentIndex, Math.Min(copyLength, (endIndex - currentIndex)));
                currentIndex += copyLength;
                copyLength *= 2;
            }
        }

        /// <summary> Performs Generic Heap Allocation, by checking size first. </summary>
        /// <typeparam name="T"> Generic type parameter. </typeparam>
        /// <param name="data"> The data. </param>
        /// <param name="count">
        ///   Number of.
        /// </param>
        /// <exception cref="OutOfMemoryException"> Allocation failed. </exception>
        /// <returns> The new array storage. Returned uninitialized, but zeroed. </returns>
        public static T[] AllocateLargeArray<T>(this T[] data, int count)
        {
            // The data argument is ignored; it exists only so the method can be called as an
            // extension on a typed or null array.
            return AllocateLargeArray<T>((long)count);
        }

        public static T[] AllocateLargeArray<T>(this T[] data, long count)
        {
            return AllocateLargeArray<T>(count);
        }

        public static T[] AllocateLargeArray<T>(int count)
        {
            return AllocateLargeArray<T>((long)count);
        }

        public static T[] AllocateLargeArray<T>(long count)
        {
            // Estimates size from the element layout, or pointer size for references; for example
            // 1,000,000 doubles gives 8,000,000 bytes, which rounds up to 8 MB.
            var megaBytes
                = (long)Math.Ceiling(
                    ((typeof(T).IsValueType ? Marshal.SizeOf(typeof(T)) : IntPtr.Size) * count) / (1024.0 * 1024));

            // Arrays of 2 MB or less are allocated once, with no retry.
            if (megaBytes <= 2)
            {
                return new T[count];
            }

            var attempt = 0;

            // A failed allocation is retried after a full collection; the third failure throws
            // InsufficientMemoryException.
            while (true)
            {
                try
                {
                    attempt++;
                    return new T[count];
                }
                catch (OutOfMemoryException ex)
                {
                    var preGCManagedMB = GC.GetTotalMemory(false) / (1024.0 * 1024);
                    // Collecting here gives the next attempt a chance to find freed memory, and
                    // the readings before and after it go into the trace text.
                    GC.Collect();
                    var postGCManagedMB = GC.GetTotalMemory(true) / (1024.0 * 1024);
                    var workingSetMB = Process.GetCurrentProcess().WorkingSet64 / (1024.0 * 1024);
                    // Unmanaged memory is approximated as the working set minus managed memory
                    // after collection, so the figure is only an estimate.
                    var unmanagedMB = workingSetMB - postGCManagedMB;

                    if (attempt > 2)
                    {
                        var message =
                            string.Format(
                                "Failed to allocate {0}MB array: {1}MB in use.\n\t Managed: {2}MB(Pre-GC), {3}MB, Unmanaged: {4}MB",
                                megaBytes,
                                workingSetMB,
                                preGCManagedMB,
                                postGCManagedMB,
                                unmanagedMB);
                        Trace.WriteLine(message + "\n " + ex);
                        throw new InsufficientMemoryException(message, ex);
                    }

                    Trace.WriteLine(
                        string.Format(
                            "Attempt to allocate {0}MB array: {1}MB in use.\n\t Managed: {2}MB(Pre-GC), {3}MB, Unmanaged: {4}MB",
                            megaBytes,
                            workingSetMB,
                            preGCManagedMB,
                            postGCManagedMB,
                            unmanagedMB));
                }
            }
        }

        public static void ResizeLarge<T>(ref T[] data, int newSize) where T : struct
        {
            ResizeLarge(ref data, (long)newSize);
        }

        public static void ResizeLarge<T>(ref T[] data, long newSize)
        {
            // Returns early when the size already matches, so a same-size call never reallocates.
            if ( data != null  &&  data.Length == newSize )
            {
                return;
            }

            var megaBytes
                = (int)
                    Math.Ceiling(
                        ((typeof(T).IsValueType ? Marshal.SizeOf(typeof(T)) : IntPtr.Size) * newSize)
                        / (1024.0 * 1024));

            // Small sizes go through Array.Resize, which also copies the existing elements and
            // handles a null array.
            if (megaBytes < 2)
            {
                Array.Resize(ref data, (int)newSize);
                return;
            }

            var resized = AllocateLargeArray(data, newSize);

            if ( data != null )
            {
                // When shrinking, data is longer than resized, so this copy throws ArgumentException.
                Array.Copy(data, resized, data.Length);
            }

            data = resized;
        }

        public static T[] CloneLarge<T>(this T[] data)
        {
            T[] clone = null;

            // Throws NullReferenceException on a null array, because data.Length is read before
            // any check.
            clone = AllocateLargeArray(clone, data.Length);

            Array.Copy(data, clone, data.Length);

            return clone;
        }

        public static T[] ToArray<T>(this IEnumerable<T> data, int size)
        {
            T[] array = null;
            var index = 0;

            array = AllocateLargeArray(array, size);

            // Take limits the count, so a longer sequence cannot overrun; a shorter one leaves the
            // trailing elements at default.
            foreach (var d in data.Take(size))
            {
                array[index++] = d;
            }

            return array;
        }

        public static T[] ToArray<T>(this IEnumerable<T> data, long size)
        {
            T[] array = null;
            long index = 0;

            array = AllocateLargeArray(array, size);

            // Nothing limits the count here, so a sequence longer than size throws
            // IndexOutOfRangeException.
            foreach (var d in data)
            {
                array[index++] = d;
            }

            return array;
        }

        public static int GetMaxIndex<T>(this T[] array) where T : IComparable<T>
        {
            // An empty array returns 0. Ties keep the first maximum because only a strictly
            // greater value replaces it.
            var max = array.Length > 0 ? array[0] : default(T);
            var idx = 0;
            for (var i = 0; i < array.Length; i++)
            {
                if (array[i].CompareTo(max) > 0)
                {
                    max = array[i];
                    idx = i;
                }
            }
            return idx;
        }

        #endregion

        #region Methods

        /// <summary>
        /// XOR between two bytes.
        /// </summary>
        /// <param name="toCalc">
        /// byte to XOR its bits.
        /// </param>
        /// <returns>
        /// 1 if there are an odd number of 1's in the bit representation of the byte, 0 otherwise.
        /// </returns>
        private static int GetOddParity(byte toCalc)
        {
            // Combines the parity of the low and high nibbles; for example 0x31 gives 0 XOR 1,
            // which is 1.
            return ParityLookup[toCalc & 0xF] ^ ParityLookup[toCalc >> 4];
        }

        #endregion
    }
}
