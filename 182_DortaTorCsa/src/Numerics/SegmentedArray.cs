using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Numerics
{
  /// <summary>
  ///   Represents a large linear array (maximum Int64 elements)
  ///   Internally works by segmenting the array into chunks of
  ///   131,072 elements.  Indexing by a power of 2 greatly
  ///   speeds up access
  /// </summary>
  public class SegmentedArray<T> : ISegmentedArray<T>
  {
    /// <summary>
    /// The segment size must stay equal to 1 &lt;&lt; ShiftOffset, and SegmentMask must stay equal
    /// to the segment size minus one, or the indexer splits indices wrongly.
    /// </summary>
    private const int DefaultSegmentSize = 131072;
    private const int ShiftOffset = 17;
    private const long SegmentMask = 131071;
    private T[][] segmentedData;

    public SegmentedArray(long size)
    {
      size.AssertGreaterThanOrEqualTo(0, nameof(size));
      // An empty array still gets one zero-length segment, so the enumerator and Clone always find
      // at least one segment to work on.
      if (size == 0)
      {
        segmentedData = new T[1][];
        segmentedData[0] = new T[0];
        return;
      }

      // For example, a size of 300,000 gives 3 segments: two of 131,072 and a last one of 37,856,
      // which is 300,000 % 131,072.
      var numSegments = (int) Math.Ceiling(size / (double) DefaultSegmentSize);
      var lastSegmentSize = (int) (size % DefaultSegmentSize);
      LongLength = size;

      segmentedData = new T[numSegments][];

      // Allocate all but the last segment at full size
      for (var i = 0; i < numSegments - 1; i++) segmentedData[i] = new T[DefaultSegmentSize];

      // If number of samples is evenly divisible by DefaultSegmentSize,
      // there are the same number of segments as we have computed, however
      // if there is remainder we have to allocate an additional segment
      // for the remaining data
      segmentedData[numSegments - 1] = new T[(lastSegmentSize != 0 ? lastSegmentSize : DefaultSegmentSize)];
    }

    public int SegmentSize => DefaultSegmentSize;

    /// <summary>
    ///   Gets the total number of elements in the array
    /// </summary>
    public long LongLength { get; }

    /// <summary>
    /// Above int.MaxValue elements this cast wraps and gives a wrong value; callers must use
    /// LongLength for such arrays.
    /// </summary>
    public int Length => (int)LongLength;

    /// <summary>
    ///   Gets or sets the value at an index
    /// </summary>
    public T this[long index]
    {
      get
      {
        // The high bits select the segment and the low 17 bits give the offset in it. For example,
        // index 200,000 maps to segment 1, offset 68,928.
        var segmentIdx = (int) (index >> ShiftOffset);
        var offset = (int) (index & SegmentMask);

        return segmentedData[segmentIdx][offset];
      }

      set
      {
        var segmentIdx = (int)(index >> ShiftOffset);
        var offset = (int)(index & SegmentMask);

        segmentedData[segmentIdx][offset] = value;
      }
    }

    public T this[int index]
    {
      get => this[(long) index];

      set => this[(long) index] = value;
    }

    /// <summary>
    ///   Copies all samples from each segment to a linear array
    /// </summary>
    /// <param name="sourceIndex">Index to start at in the segmented array (starting index of the copy)</param>
    /// <param name="destinationArray">An array to write to (cannot be segmented array of doubles, chars, etc)</param>
    /// <param name="destinationIndex">The index in the destination array that the first value will be written to</param>
    /// <param name="length">The number of elements to copy</param>
    public void CopyTo(int sourceIndex, Array destinationArray, int destinationIndex, int length)
    {
      CopyTo(sourceIndex, destinationArray, destinationIndex, (long) length);
    }

    /// <summary>
    ///   Copies all samples from each segment to a linear array using the <see cref="Array.Copy(Array,long,Array,long,long)"/>
    ///   method so expects the index and length parameters to be <see cref="long"/>
    /// </summary>
    /// <param name="sourceIndex">Index to start at in the segmented array (starting index of the copy)</param>
    /// <param name="destinationArray">An array to write to (cannot be segmented array of doubles, chars, etc)</param>
    /// <param name="destinationIndex">The index in the destination array that the first value will be written to</param>
    /// <param name="length">The number of elements to copy</param>
    public void CopyTo(long sourceIndex, Array destinationArray, long destinationIndex, long length)
    {
      sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
      destinationArray.AssertNotNull(nameof(destinationArray));
      destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
      length.AssertGreaterThanOrEqualTo(0, nameof(length));

      if (length > LongLength - sourceIndex) throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to the total samples");
      if (length > destinationArray.Length - destinationIndex) throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");

      // Only the first chunk can start partway into a segment. Every later segment is read from
      // offset 0 until the length runs out.
      var segIdx = sourceIndex >> ShiftOffset;
      var indexInSegment = sourceIndex & SegmentMask;
      // The first chunk is whatever remains of the start segment. If that is more than the length,
      // only the length is copied.
      var sizeOfFirstChunk = segmentedData[segIdx].Length - indexInSegment;
      var numToCopy = sizeOfFirstChunk > length ? length : sizeOfFirstChunk;
      Array.Copy(segmentedData[segIdx], indexInSegment, destinationArray, destinationIndex, numToCopy);
      length -= numToCopy;
      destinationIndex += numToCopy;

      // The loop also ends when the segments run out. The bounds check above guarantees that the
      // length is exhausted first.
      for (var i = segIdx + 1; i < segmentedData.Length && length > 0; i++)
      {
        numToCopy = segmentedData[i].Length > length ? length : segmentedData[(int) i].Length;
        Array.Copy(segmentedData[i], 0, destinationArray, destinationIndex, numToCopy);
        length -= numToCopy;
        destinationIndex += numToCopy;
      }
    }

    /// <summary>
    ///   Copies samples
    /// </summary>
    /// <param name="sourceIndex">Starting index of the source</param>
    public void CopyTo(int sourceIndex, ISegmentedArray<T> destinationArray, int destinationIndex, int length)
    {
      CopyTo(sourceIndex, destinationArray, destinationIndex, (long) length);
    }

    /// <summary>
    ///   When both arrays are segmented, this method copies the arrays more efficiently than manually iterating
    /// </summary>
    public void CopyTo(long sourceIndex, ISegmentedArray<T> destinationArray, long destinationIndex,
      long length)
    {
      sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
      destinationArray.AssertNotNull(nameof(destinationArray));
      destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
      length.AssertGreaterThanOrEqualTo(0, nameof(length));

      if (length > LongLength - sourceIndex) throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to the total samples");
      if (length > destinationArray.Length - destinationIndex) throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");

      // Any other destination is written element by element through its indexer, so it only needs
      // a working setter.
      if (!(destinationArray is SegmentedArray<T> dest))
      {
        // if it's not a segmented array, doesn't matter how we copy
        for (var i = sourceIndex; i < sourceIndex + length; i++) destinationArray[destinationIndex++] = this[i];
        return;
      }

      // Here the work is split by the destination's segments, not the source's. Each destination
      // segment is filled with the Array overload above, which already handles source segments
      // that cross the boundary.
      var destArray = dest.segmentedData;
      var segIdx = destinationIndex >> ShiftOffset;
      var indexInSegment = destinationIndex & SegmentMask;

      // This is the number of slots left in the destination segment, from the start offset to its
      // end.
      var sizeOfFirstChunk = destArray[segIdx].Length - indexInSegment; // samples left in the segment
      var numToCopy = sizeOfFirstChunk > length ? length : sizeOfFirstChunk; // if there's more than enough room in the first segment
      CopyTo(sourceIndex, destArray[segIdx], indexInSegment, numToCopy);
      sourceIndex += numToCopy;
      length -= numToCopy;

      for (var i = segIdx + 1; i < destArray.Length && length > 0; i++)
      {
        numToCopy = destArray[i].Length > length ? length : destArray[(int) i].Length;
        CopyTo(sourceIndex, destArray[(int) i], 0, numToCopy);
        sourceIndex += numToCopy;
        length -= numToCopy;
      }
    }

    public object Clone()
    {
      var ret = (SegmentedArray<T>) MemberwiseClone();
      // Cloning the outer array alone would share the segments, so each segment is cloned as well
      // to keep the copy independent.
      ret.segmentedData = (T[][]) segmentedData.Clone();
      for (var i = 0; i < segmentedData.Length; i++)
        ret.segmentedData[i] = (T[]) segmentedData[i].Clone();
      return ret;
    }

    /// <summary>
    ///   Iterates through all samples
    /// </summary>
    public System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
      return Iterate().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return Iterate().GetEnumerator();
    }

    private System.Collections.Generic.IEnumerable<T> Iterate()
    {
      // This never happens, because the constructor always creates at least one segment. It guards
      // the indexing of the last segment below.
      if (segmentedData.Length == 0)
        yield break;

      // Every segment but the last is full, so its length is DefaultSegmentSize. Only the last one
      // can be shorter.
      for (var i = 0; i < segmentedData.Length - 1; i++)
      for (var j = 0; j < DefaultSegmentSize; j++)
        yield return segmentedData[i][j];

      var lastSegment = segmentedData[segmentedData.Length - 1];
      for (var i = 0; i < lastSegment.Length; i++)
        yield return lastSegment[i];
    }
  }
}
