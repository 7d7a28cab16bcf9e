/*
 * Presents a plain array through the same interface as the segmented array, so callers can index,
 * copy, clone and enumerate either kind the same way. Every operation goes straight to the single
 * held array. It works as one segment covering the whole array, which is why SegmentSize equals
 * Length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Numerics
{
	/// <summary>
	///   Wraps an array of generic data in the SegmentedArray interface
	///   to enable iterating/copying the array data with a stream regardless
	///   of whether it was a SegmentedArray or a raw array
	/// </summary>
	public class SegmentedArrayWrapper<T> : ISegmentedArray<T> where T : struct
	{
		/// <summary>
		/// Holds the caller's array by reference, not a copy, so writes through the wrapper change
		/// the caller's array and the reverse.
		/// </summary>
		private T[] wrapped;

		public SegmentedArrayWrapper(T[] toWrap)
		{
			toWrap.AssertNotNull(nameof(toWrap));
			wrapped = toWrap;
		}

		public int SegmentSize => wrapped.Length;

		public int Length => wrapped.Length;

		public long LongLength => wrapped.Length;

		public T this[int index]
		{
			get => wrapped[index];
			set => wrapped[index] = value;
		}

		public T this[long index]
		{
			get => wrapped[index];
			set => wrapped[index] = value;
		}

		public object Clone()
		{
			var ret = (SegmentedArrayWrapper<T>) MemberwiseClone();
			// MemberwiseClone alone would leave both objects sharing one array, so the copy's
			// field is replaced with the result of CloneLarge.
			ret.wrapped = wrapped.CloneLarge();
			return ret;
		}

		public void CopyTo(int sourceIndex, Array destinationArray, int destinationIndex, int length)
		{
			CopyTo(sourceIndex, destinationArray, destinationIndex, (long) length);
		}

		public void CopyTo(long sourceIndex, Array destinationArray, long destinationIndex, long length)
		{
			// No checks of its own here; Array.Copy throws on a null destination or on
			// out-of-range indexes and lengths.
			Array.Copy(wrapped, sourceIndex, destinationArray, destinationIndex, length);
		}

		public void CopyTo(int sourceIndex, ISegmentedArray<T> destinationArray, int destinationIndex, int length)
		{
			CopyTo(sourceIndex, destinationArray, destinationIndex, (long) length);
		}

		public void CopyTo(long sourceIndex, ISegmentedArray<T> destinationArray, long destinationIndex, long length)
		{
			sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
			destinationArray.AssertNotNull(nameof(destinationArray));
			destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
			length.AssertGreaterThanOrEqualTo(0, nameof(length));

			// Both bounds are checked before anything is written, so a failing call leaves the
			// destination unchanged. For example, LongLength 10, sourceIndex 4 and length 7
			// throws, because only 6 elements remain.
			if (length > LongLength - sourceIndex) throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to the total samples");
			if (length > destinationArray.Length - destinationIndex) throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");

			// A destination matching this pattern gets one block Array.Copy into its backing
			// array; any other destination is filled element by element through its indexer.
			if (!(destinationArray is SegmentedArrayWrapper<double> dest))
			{
				for (var i = sourceIndex; i < sourceIndex + length; i++) destinationArray[destinationIndex++] = wrapped[i];
			}
			else
			{
				Array.Copy(wrapped, sourceIndex, dest.wrapped, destinationIndex, length);
			}
		}

		/// <summary>
		///  Iterates through all samples
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return wrapped.AsEnumerable().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return wrapped.GetEnumerator();
		}
	}
}
