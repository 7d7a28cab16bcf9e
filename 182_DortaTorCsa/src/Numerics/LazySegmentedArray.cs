using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// This is a lazy evaluation segmented array - The purpose is to lazily allocate the result of a calculation 
    /// in the event that the IEnumerable this wraps is a ISegmentedArray or T[] we can, depending on runtime configuration,
    /// keep it a SegmentedArray or copy its values to a large T[].  If its an IEnumerable we don't already know what to save
    /// ahead of time so we have to copy it into some consistent structure.
    /// 
    /// /// T[] case vs IEnumerable case are important for efficiency, we always wrap T[] so we can treat all array types uniformly
    /// 
    /// This is useful for when something like a memory expression is evaluated we don't always know we'll need its values, but
    /// we'll need it to perform later operations, so lazy evaluation is best.
    /// </summary>
    /// <typeparam name="T">The type of the data within the array which must be struct</typeparam>
    public class LazySegmentedArray<T> : ISegmentedArray<T> where T : struct
    {
        /// <summary>
        /// Once evaluatedData is set, lazyWrapped is cleared, so reads are served by only one of
        /// them at a time.
        /// </summary>
        private ISegmentedArray<T> evaluatedData;
        private IEnumerable<T> lazyWrapped;

        /// <summary>
        /// These delegates are swapped by SetupIndexers whenever the backing store changes, so the
        /// indexers never test the type on each access.
        /// </summary>
        private Func<long, T> indexGet;
        private Action<long, T> indexSet;

        /// <summary>
        /// This is the largest element count that is evaluated into a single T[]. It is capped at
        /// 2146435071, the CLR's largest array length for multi-byte elements. A 1,073,741,824-byte
        /// limit with an 8-byte T gives 134,217,728 elements. The value is computed once for each
        /// closed T.
        /// </summary>
        private static readonly long SegmentedThreshold = RuntimeEnvironment.LargeObjectByteSizeLimit > 0 ?
            (int)Math.Min(2146435071, RuntimeEnvironment.LargeObjectByteSizeLimit / Marshal.SizeOf<T>()) :
            2146435071;

        /// <summary>
        /// Wraps a source enumerable in this class
        /// </summary>
        /// <param name="toWrap"></param>
        /// <param name="length"></param>
        public LazySegmentedArray(IEnumerable<T> toWrap, long length)
        {
            toWrap.AssertNotNull(nameof(toWrap));
            // A length of zero is allowed. The length is not checked against the number of items
            // the source yields.
            length.AssertInRange(0, long.MaxValue, nameof(length));

            // if its an array already just wrap it up so all arrays have the same index get and types of operations
            // which will make copying to a segmented array, etc much simpler.
            if (toWrap is T[] underlyingArray && underlyingArray.Length == length)
            {
                var wrapped = new SegmentedArrayWrapper<T>(underlyingArray);
                this.lazyWrapped = wrapped;
            }
            else
            {
                this.lazyWrapped = toWrap;
            }

            this.LongLength = length;
            this.SetupIndexers();
        }

        /// <summary>
        /// Returns true if the values are already explicitely allocated or false if not
        /// </summary>
        public bool IsEvaluated => evaluatedData != null;

        /// <summary>
        /// The segment size of the array
        /// </summary>
        public int SegmentSize => checked((int)this.LongLength);
        /// <summary>
        /// The number of elements in the array ( up to the implementer what the upper bounds are )
        /// </summary>
        public int Length => checked((int)this.LongLength);

        /// <summary>
        /// The number of elements in the array use this if using large array extension
        /// </summary>
        public long LongLength { get; private set; }

        /// <summary>
        /// Get or set the value at an index within the array may be returned from an allocated array, a 
        /// large array extension, a lazy evaluated chunking of a large enumerable ,etc
        /// </summary>
        /// <param name="index">The index to get or set the value at</param>
        /// <returns>The value at the index</returns>
        public T this[int index]
        {
            // The int index is widened to long and goes through the same delegate.
            get => this[(long)index];
            set => this[(long)index] = value;
        }

        /// <summary>
        /// Get or set the value at an index within the array may be returned from an allocated array, a 
        /// large array extension, a lazy evaluated chunking of a large enumerable ,etc.  Using a long allows
        /// arrays greater than 4294967296 (int.MaxValue^2) elements to potentially be used
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T this[long index]
        {
            get
            {
                // On a plain enumerable that has not been evaluated, each read calls ElementAt,
                // which enumerates from the start every time.
                return this.indexGet(index);
            }
            set
            {
                // Every write evaluates first, so the wrapped source is never written.
                this.indexSet(index, value);
            }

        }

        /// <summary>
        /// Force evaluation preallocate and release resources
        /// </summary>
        public void Evaluate()
        {
            this.DoEvaluate();
        }

        /// <summary>
        /// Creates a copy of this object but keeps its resources preserved
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies delegates that are still bound to the original instance, so
            // SetupIndexers must run again on the clone. An evaluated original becomes the clone's
            // lazy source. Until the clone evaluates, it reads through the original's storage, so
            // writes to the original show up in the clone.
            var result = (LazySegmentedArray<T>)this.MemberwiseClone();
            if (result.evaluatedData != null)
            {
                result.evaluatedData = null;
                result.lazyWrapped = evaluatedData;
            }

            result.SetupIndexers();
            return result;
        }

        /// <summary>
        /// Copies this array to a T[] array
        /// </summary>
        /// <param name="sourceIndex">The starting index in this array, minimum value is 0</param>
        /// <param name="destinationArray">The array to copy to</param>
        /// <param name="destinationIndex">the destination index</param>
        /// <param name="length">the total amount of elements to copy</param>
        public void CopyTo(int sourceIndex, Array destinationArray, int destinationIndex, int length)
        {
            CopyTo(sourceIndex, destinationArray, destinationIndex, (long)length);
        }

        /// <summary>
        /// Copies this array to a T[] array
        /// </summary>
        /// <param name="sourceIndex">The starting index in this array</param>
        /// <param name="destinationArray">The array to copy to</param>
        /// <param name="destinationIndex">the destination index</param>
        /// <param name="length">the total amount of elements to copy</param>
        public void CopyTo(long sourceIndex, Array destinationArray, long destinationIndex, long length)
        {
            sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
            destinationArray.AssertNotNull(nameof(destinationArray));
            destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
            length.AssertGreaterThanOrEqualTo(0, nameof(length));

            // The copy must fit in what remains of this array. With LongLength 10 and sourceIndex
            // 4, at most 6 elements can be copied.
            if (length > this.LongLength - sourceIndex)
            {
                throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to the total samples");
            }

            // just make sure we don't write past the end of the T[] its a different 'guard'
            if (length > destinationArray.Length - destinationIndex)
            {
                throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");
            }

            // `as` binds tighter than `??`, so this means evaluatedData ?? (lazyWrapped as
            // ISegmentedArray<T>).
            var toCopy = this.evaluatedData ?? this.lazyWrapped as ISegmentedArray<T>;
            if (toCopy != null)
            {
                toCopy.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
                return;
            }
            // this is a much slower case but we still haven't evaluated and the backing type is not a segmented array
            var sourceEnum = this.Skip(checked((int)sourceIndex)).Take(checked((int)length));
            foreach (var element in sourceEnum)
            {
                // SetValue boxes each element and throws when the destination element type does
                // not accept T.
                destinationArray.SetValue(element, destinationIndex++);
            }
        }

        /// <summary>
        /// Copies this array to a T[] array
        /// </summary>
        /// <param name="sourceIndex">The starting index in this array, minimum value is 0</param>
        /// <param name="destinationArray">The array to copy to</param>
        /// <param name="destinationIndex">the destination index</param>
        /// <param name="length">the total amount of elements to copy</param>
        public void CopyTo(int sourceIndex, ISegmentedArray<T> destinationArray, int destinationIndex, int length)
        {
            CopyTo(sourceIndex, destinationArray, (long)destinationIndex, length);
        }

        /// <summary>
        /// Copies this array to a T[] array
        /// </summary>
        /// <param name="sourceIndex">The starting index in this array</param>
        /// <param name="destinationArray">The array to copy to</param>
        /// <param name="destinationIndex">the destination index</param>
        /// <param name="length">the total amount of elements to copy</param>
        public void CopyTo(long sourceIndex, ISegmentedArray<T> destinationArray, long destinationIndex, long length)
        {
            sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
            destinationArray.AssertNotNull(nameof(destinationArray));
            destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
            length.AssertGreaterThanOrEqualTo(0, nameof(length));

            if (length > this.LongLength - sourceIndex)
            {
                throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to the total samples");
            }

            // just make sure we don't write past the end of the T[] its a different 'guard'
            if (length > destinationArray.Length - destinationIndex)
            {
                throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");
            }
            // As in the Array overload, evaluated storage comes first, then a wrapped segmented
            // source.
            var toCopy = this.evaluatedData ?? this.lazyWrapped as ISegmentedArray<T>;
            if (toCopy != null)
            {
                toCopy.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
                return;
            }
            // this is a much slower case but we still haven't evaluated and the backing type is not a segmented array
            var sourceEnum = this.Skip(checked((int)sourceIndex)).Take(checked((int)length));
            foreach (var element in sourceEnum)
            {
                destinationArray[destinationIndex++] = element;
            }
        }

        /// <summary>
        /// Gets the IEnumerator implementation for the IEnumerable interface
        /// </summary>
        /// <returns>The enumerator to use</returns>
        public IEnumerator<T> GetEnumerator()
        {
            if (this.evaluatedData != null)
            {
                // Enumeration follows whichever store currently holds the data. An unevaluated
                // plain source is enumerated again on each call.
                return this.evaluatedData.AsEnumerable<T>().GetEnumerator();
            }
            else
            {
                return this.lazyWrapped.GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        // unless a T[] is allocated (less than equal max t[] length) just set a large array for a segmented
        // array
        private void SetupIndexers()
        {
            // did we already allocate?
            if (this.evaluatedData != null)
            {
                // These lambdas read the field on every call, so they always see the current
                // evaluated store.
                this.indexGet = (long i) => this.evaluatedData[i];
                this.indexSet = (long i, T v) => this.evaluatedData[i] = v;
                return;
            }

            if (this.lazyWrapped is ISegmentedArray<T> segmentedLazy)
            {
                // Reads go straight to the wrapped segmented source, and writes evaluate into new
                // storage before writing.
                this.indexGet = (long i) => segmentedLazy[i];
                this.indexSet = (long i, T v) => this.DoEvaluate()[i] = v;
                return;
            }

            // This path walks the enumerable to the index on every read. Indices above
            // int.MaxValue throw OverflowException.
            this.indexGet = (long i) => this.lazyWrapped.ElementAt(checked((int)i));
            this.indexSet = (long i, T v) => this.DoEvaluate()[i] = v;
        }

        // we make sure that returned values are of the same type
        // when things are already evaluated no matter what type is is
        // its just returned, when its not evaluated we always setup T[]
        // or SegmentedArray forms.  We need the next check in the
        // event that none of the statements return evaluatedData and
        // the object hasn't actually been allocated.
        private ISegmentedArray<T> DoEvaluate()
        {
            // already did it, bail early
            if (this.evaluatedData != null)
            {
                return this.evaluatedData;
            }

            // A single T[] is used only on a 64-bit process and within SegmentedThreshold. In
            // every other case segmented storage is allocated.
            try
            {
                // special case, if running 32-bit we could get OOM no matter what we do in our preallcoated arrays
                // so we have to use the segmented arrays wrapped class to remap our arrays under the hood
                if (RuntimeEnvironment.IsRunning64bit
                        && this.LongLength <= SegmentedThreshold)
                {
                    DoEvaluateArray();
                }
                else
                {
                    DoEvaluateSegmented();
                }
            }
            catch
            {
                // On failure IsEvaluated stays false and the indexers are unchanged. lazyWrapped
                // is cleared only as the last step of a successful evaluation.
                this.evaluatedData = null;
                throw;
            }

            // Rebinding after success moves reads to the evaluated storage.
            this.SetupIndexers();
            return this.evaluatedData;
        }

        private void DoEvaluateSegmented()
        {
            this.evaluatedData = new SegmentedArray<T>(LongLength);
            // faster way to copy from one segmentedarray to another
            if (this.lazyWrapped is ISegmentedArray<T> wrapped)
            {
                wrapped.CopyTo(0, evaluatedData, 0, this.LongLength);
            }
            else
            {
                // much slower but possible (we have to sort of evaluate it one at a time as we iterate it)
                long destIndex = 0;
                foreach (var val in this.lazyWrapped)
                {
                    this.evaluatedData[destIndex++] = val;
                }
            }

            // Dropping the source lets it be collected. From here on, reads and enumeration go
            // through evaluatedData only.
            this.lazyWrapped = null;
        }

        void DoEvaluateArray()
        {
            // special case here just in case the runtime is set to kick off
            // segmented arrays at some point, we don't want to forcinbly
            // prevent it from allocating fully, we can do this with an IL rewrite,
            // but then we lose the ability for the runtime to use segmentation when it no longer
            // needs to be segmented
            var wrapped = this.lazyWrapped as ISegmentedArray<T>;
            if (wrapped == null)
            {
                // A plain enumerable is materialized with exactly LongLength elements.
                this.evaluatedData = new SegmentedArrayWrapper<T>(this.lazyWrapped.ToArray(this.LongLength));
            }
            else
            {
                // A segmented source is copied block-wise into one large array instead of being
                // enumerated item by item.
                this.evaluatedData = new SegmentedArrayWrapper<T>(ArrayExtensions.AllocateLargeArray<T>(this.LongLength));
                wrapped.CopyTo(0, this.evaluatedData, 0, this.LongLength);
            }

            this.lazyWrapped = null;
        }
    }
}
