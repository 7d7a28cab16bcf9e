/*
 * Enumerates the first count samples of an IDataVector lazily. Vectors that fit in one chunk, and
 * DataGenerated vectors, are read through Data. Larger ones are fetched with DataChunk calls of
 * DefaultChunkSize, ending with a shorter final chunk. Every enumeration is wrapped so that
 * disposing this object stops it, and the next step then throws ObjectDisposedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;

namespace DortaTor.Vector.Common.SampleDataSupport
{
    public class LazyDataVectorSamples : IEnumerable<double>, IDisposable
    {
        #region Construction
        public LazyDataVectorSamples(IDataVector vector, long count)
        {
            vector.AssertNotNull(nameof(vector));
            // Zero is allowed, and GetEnumerator then returns an empty sequence without touching
            // the vector.
            count.AssertInRange(0, long.MaxValue, nameof(count));

            this.vector = vector;
            this.count = count;
        }
        #endregion

        #region Implementation
        public static readonly int DefaultChunkSize = 262144;

        private bool isDisposed;
        private IDataVector vector;
        private long count;
        #endregion

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IEnumerable Support
        public IEnumerator<double> GetEnumerator()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException("The iterator has been disposed!");

            if (this.count == 0)
                return Enumerable.Empty<double>().GetEnumerator();

            // For example, count 600000 with chunk size 262144 gives 2.29, which rounds up to 3
            // chunks.
            var chunkCount = (int) Math.Ceiling(((double) this.count/DefaultChunkSize));
            if (chunkCount == 1 || this.vector is DataGenerated)
                return Checked(this.vector.Data.AsEnumerable().Take((int)count)).GetEnumerator();

            return Checked(IterateWithChunks(chunkCount)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Private Methods
        protected virtual void Dispose(bool disposing)
        {
            if (this.isDisposed) return;
            this.vector = null;
            this.isDisposed = true;
        }

        private IEnumerable<double> IterateWithChunks(int chunkCount)
        {
            // The full chunks number chunkCount minus one. For count 600000 that is 2 chunks of
            // 262144, and the remainder is 600000 - 524288 = 75712.
            chunkCount--;
            var remainder = this.count - chunkCount*DefaultChunkSize;
            return Enumerable.Range(0, chunkCount).SelectMany(i=>this.vector.DataChunk(i*DefaultChunkSize,DefaultChunkSize)).Concat(this.vector.DataChunk(chunkCount*DefaultChunkSize, (int)remainder));
        }

        private IEnumerable<double> Checked(IEnumerable<double> toCheck)
        {
            using (var it = toCheck.GetEnumerator())
            {
                // isDisposed is checked before each MoveNext, so a Dispose call made during
                // enumeration ends the loop at the next element.
                while (!this.isDisposed && it.MoveNext())
                {
                    yield return it.Current;
                }
                // When the loop ends because of disposal rather than running out of items, it
                // throws ObjectDisposedException.
                if (this.isDisposed)
                {
                    throw new ObjectDisposedException("The iterator has been disposed!");
                }
            }
        }
        #endregion
    }
}
