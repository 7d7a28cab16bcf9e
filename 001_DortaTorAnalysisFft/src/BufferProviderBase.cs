using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DortaTor.Analysis.Fft
{
	/// <summary>
	/// A thread-safe base class for buffer providers.
	/// </summary>
	/// <typeparam name="T">Data type of the contents of each buffer.</typeparam>
	public abstract class BufferProviderBase<T> : IBufferProvider<T> where T : struct
	{
		/// <summary>
		/// Buffers are grouped by key, either the element count or the managed thread id. Weak
		/// references let the garbage collector reclaim idle buffers.
		/// </summary>
		private readonly Dictionary<int, List<WeakReference>> cache = new Dictionary<int, List<WeakReference>>();
		private uint cacheHits = 0;
		private uint cacheMisses = 0;
		private bool threadOptimized = false;
		
		protected BufferProviderBase()
		{
		}

		#region IBufferProvider<T> Members

		/// <summary>
		/// Thread-safe method to allocate memory on the managed heap.
		/// 
		/// For speed purposes, ReleaseBuffer must be called.
		/// </summary>
		/// <param name="size">An array of size <paramref name="size"/> will be returned..</param>
		/// <param name="clean">Make the buffer's contents zero-ed out; maybe. Don't rely on this to always work.
		/// </param>
		/// <returns>The requested array.</returns>
		public T[] GetBuffer(int size, bool clean)
		{
			// When threadOptimized is set, buffers are keyed by thread, so a lookup must also
			// check that the length matches.
			int key = threadOptimized ? Thread.CurrentThread.ManagedThreadId : size;

			T[] buf = null;

			// Size in whole mebibytes, rounded up. For example, 300,000 doubles are 2,400,000
			// bytes, which gives 3.
			int mb = (int)Math.Ceiling((double)Marshal.SizeOf(typeof(T)) * size / 0x100000);

			// Requests of 2 MB or less skip the cache and always get a fresh array, which the
			// runtime already zeroes.
			if (mb <= 2)
				return new T[size];

			lock (cache)
			{
				List<WeakReference> wrs;
				if(cache.TryGetValue(key, out wrs))
				{
					foreach(WeakReference wr in wrs)
					{
						// Target is null once the buffer has been collected. Such entries are
						// skipped here and pruned on release.
						buf = wr.Target as T[];
						if(buf != null && buf.Length == size)
						{
							// Removing during foreach is allowed only because the loop breaks at
							// once. Without the break, the enumerator would throw.
							wrs.Remove(wr);
							++cacheHits;
							Debug.WriteLine($"Total Big Buffer Cache Hits {cacheHits}.");
							break;
						}
						else
						{
							buf = null;
						}
					}
				}
			}

			// A new array is already zeroed, so only a reused buffer needs the clean step.
			if(buf == null)
			{
				buf = new T[size];
				++cacheMisses;
				Debug.WriteLine($"Total Big Buffer Cache Misses {cacheMisses}.");
			}
			else if(clean)
			{
				Fill(buf, default(T), 0, buf.Length);
			}

			return buf;
		}

		public void ReleaseBuffer(T[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			int key = threadOptimized ? Thread.CurrentThread.ManagedThreadId : buffer.Length;

			int mb = (int)Math.Ceiling((double)Marshal.SizeOf(typeof(T)) * buffer.Length / 0x100000);
			// This threshold is inclusive while GetBuffer's is exclusive, so an exactly 2 MB
			// buffer is cached but never handed out again.
			if (mb >= 2) 
			{
				lock (cache)
				{
					List<WeakReference> wrs;
					if (!cache.TryGetValue(key, out wrs))
					{
						wrs = new List<WeakReference>();
						cache[key] = wrs;
					}
					else
					{
						// Dead weak references are dropped only on release, which keeps each list
						// from growing without bound.
						wrs.RemoveAll(wr => !wr.IsAlive);
					}
					wrs.Add(new WeakReference(buffer));
				}
			}
		}

		#endregion

		/// <summary>
		/// Writes value into the first block with SetValue, then doubles the copied block with
		/// Array.Copy. For example, 32, 64 and 128 elements cover 224 elements in four steps.
		/// </summary>
		private static void Fill(Array array, object value, int offset, int count)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			// An empty array allows offset 0 only.
			int startIndex = (array.Length > 0 ? array.Length-1 : 0);
			if(offset < 0 || offset > startIndex)
				throw new ArgumentOutOfRangeException("count");
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");

			// copy an abitrary but large enough piece of the array first

			int fastCopySize = 32;
			int i = offset;
			int toCleanFastCopy = Math.Min(offset + Math.Min(fastCopySize, count), array.Length);
			while (i < toCleanFastCopy)
			{
				array.SetValue(value, i++);
			}
			// replicate copied values
			toCleanFastCopy = Math.Min(offset + count, array.Length);
			while (i < toCleanFastCopy)
			{
				// The source always starts at offset, and the block is never longer than the span
				// already filled, so the copies never overlap unfilled data.
				Array.Copy(array, offset, array, i, Math.Min(fastCopySize, toCleanFastCopy-i));
				i += fastCopySize;
				fastCopySize *= 2;
			}
		}
	}
}
