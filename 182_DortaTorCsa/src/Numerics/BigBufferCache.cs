/*
 * Hands out and takes back large arrays of a struct type, keeping released arrays only through
 * weak references so the garbage collector can still reclaim them. GetBuffer locks the shared
 * dictionary, looks up the list for its key and takes the first live array of exactly the
 * requested length, otherwise allocating a new one. ReleaseBuffer adds an array to its key's list.
 * Small arrays skip the cache in both methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Caches large buffers through weak references so they can be reused.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BigBufferCache<T> where T : struct
    {
        private readonly Dictionary<int, List<WeakReference>> cache = new Dictionary<int, List<WeakReference>>();
        private uint cacheHits;
        private uint cacheMisses;
        private bool threadOptimized;

        public T[] GetBuffer(int size, bool clean)
        {
            int key = this.threadOptimized ? Thread.CurrentThread.ManagedThreadId : size;
            T[] array = null;
            // Size is rounded up to whole mebibytes: 500,000 four-byte elements is 2,000,000
            // bytes, about 1.91, which rounds up to 2, so a plain new array is returned; 1,000,000
            // elements give 4 and go through the cache.
            if ((int)Math.Ceiling(Marshal.SizeOf(typeof(T)) * size / 1048576.0) <= 2)
                return new T[size];
            lock (this.cache)
            {
                if (this.cache.TryGetValue(key, out List<WeakReference> source))
                {
                    foreach (WeakReference weakReference in source)
                    {
                        array = weakReference.Target as T[];
                        if (array != null && array.Length == size)
                        {
                            // Removing the entry hands the array to the caller so it is not given
                            // out twice, and breaking at once stops the foreach from continuing
                            // over the changed list.
                            source.Remove(weakReference);
                            ++this.cacheHits;
                            break;
                        }

                        // Reset so that a dead or wrong-length entry seen last does not count as a
                        // hit.
                        array = null;
                    }
                }
            }

            // Only a reused array is refilled with default values when clean is set.
            if (array == null)
            {
                array = ArrayExtensions.AllocateLargeArray<T>(array, size);
                ++this.cacheMisses;
            }
            else if (clean)
                ArrayExtensions.Fill(array, default(T), 0);

            return array;
        }

        public void ReleaseBuffer(T[] buffer)
        {
            buffer.AssertNotNull(nameof(buffer));
            int key = this.threadOptimized ? Thread.CurrentThread.ManagedThreadId : buffer.Length;
            if ((int)Math.Ceiling(Marshal.SizeOf(typeof(T)) * buffer.Length / 1048576.0) < 2)
                return;
            lock (this.cache)
            {
                // Dead weak references are pruned only when a key that already has a list receives
                // another release.
                if (!this.cache.TryGetValue(key, out List<WeakReference> list))
                {
                    list = new List<WeakReference>();
                    this.cache[key] = list;
                }
                else
                    list.RemoveAll(b => !b.IsAlive);

                list.Add(new WeakReference(buffer));
            }
        }
    }
}
