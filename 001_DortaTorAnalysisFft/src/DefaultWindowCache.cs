/*
 * Caches generated window arrays and multiplies them into sample buffers. Each entry is keyed by
 * window name and coherent-gain flag, and also stores its length. A lookup succeeds only when the
 * stored length equals the length needed, so a request with a different size regenerates the
 * window and replaces the entry. All dictionary access happens under one lock, while multiplying
 * the samples happens outside it. IsCaching reports whether a window is being generated.
 */
namespace DortaTor.Analysis.Fft {
	using System;
	using System.Collections.Generic;
	using System.Threading;

	public class DefaultWindowCache : IWindowCache {
		/// <summary>
		/// Maps (name, CG-scaled) to (window array, window length).
		/// </summary>
		private readonly Dictionary<Tuple<string, bool>, Tuple<double[], long>> cachedWindows =new Dictionary<Tuple<string, bool>, Tuple<double[], long>>();
		private readonly object lockObj = new object();
		/// <summary>
		/// Starts set, meaning idle; it is reset only while ApplyAndStoreWindow generates a window.
		/// </summary>
		private ManualResetEventSlim isCacheIdle = new ManualResetEventSlim(true);

		public virtual long MaxWindowLength {
			// 2^23 samples; virtual, so subclasses can change it.
			get { return 8388608; }
		}

		public virtual bool IsCaching {
			get { return !this.isCacheIdle.IsSet; }
		}

		/// <summary>
		/// Virtual so subclasses can supply buffers; length 0 gives an empty array.
		/// </summary>
		public virtual double[] AllocateWindowBuffer(long length) {
			if (length < 0)
				throw new ArgumentOutOfRangeException("length", String.Format("{0} must be greater than or equal 0, but was {1}", "length", length));

			return new double[length];
		}

		public virtual void Clear() {
			// Clear, StoreWindow, TryApplyWindow and ApplyAndStoreWindow all
			// lock lockObj. The methods exclude each other.
			lock (this.lockObj) {
				this.cachedWindows.Clear();
			}
		}

		public virtual void Clear(string windowName) {
			if (windowName == null)
				throw new ArgumentNullException("windowName");
			if (String.IsNullOrWhiteSpace(windowName))
				throw new ArgumentException("windowName");

			// Removes both the scaled and unscaled entries; removing a key that is not present
			// does nothing.
			var keys = new[] {
				new Tuple<string, bool>(windowName, false),
				new Tuple<string, bool>(windowName, true),
			};
			lock (this.lockObj) {
				foreach (var key in keys) {
					this.cachedWindows.Remove(key);
				}
			}
		}

		public virtual void StoreWindow(string windowName, double[] window, long length, bool isCgScaled) {
			if (windowName == null)
				throw new ArgumentNullException("windowName");
			if (String.IsNullOrWhiteSpace(windowName))
				throw new ArgumentException("windowName");
			if (window == null)
				throw new ArgumentNullException("window");
			if (length < 0)
				throw new ArgumentOutOfRangeException("length", String.Format("{0} must be greater than or equal 0, but was {1}", "length", length));

			lock (this.lockObj) {
				// The indexer replaces any existing entry. The caller's array is stored by
				// reference, so later changes to it change the cached window.
				this.cachedWindows[new Tuple<string, bool>(windowName, isCgScaled)] = new Tuple<double[], long>(window, length);
			}
		}

		public virtual bool TryApplyWindow(double[] sampleData, bool isComplex, string windowName, bool useCgScale) {
			if (sampleData == null)
				throw new ArgumentNullException("sampleData");
			if (windowName == null)
				throw new ArgumentNullException("windowName");
			if (String.IsNullOrWhiteSpace(windowName))
				throw new ArgumentException("windowName");

			// Window length counts complex pairs: 2048 doubles give 1024.
			var windowLength = isComplex ? sampleData.Length / 2 : sampleData.Length;
			Tuple<double[], long> window;
			lock (this.lockObj) {
				// A missing entry or a length mismatch returns false, leaving the samples
				// untouched so the caller can generate the window.
				if (!this.cachedWindows.TryGetValue(new Tuple<string, bool>(windowName, useCgScale), out window)
					|| window.Item2 != windowLength)
					return false;
			}

			// Runs outside the lock on the array reference taken from the entry, so Clear or
			// StoreWindow calls during this loop do not affect it.
			ApplyWindowArray(sampleData, isComplex, windowLength, window.Item1);
			return true;
		}

		public virtual void ApplyAndStoreWindow(string windowName, Action<double[], long> generateWindow, double[] sampleData, long length, bool isComplex, bool isCgScaled) {
			if (sampleData == null)
				throw new ArgumentNullException("sampleData");

			double[] window;
			// Generation happens inside the lock, so a second caller for the same key waits and
			// then finds the entry, but all other cache calls also wait until generation ends.
			lock (this.lockObj) {
				Tuple<double[], long> cachedWindow;
				if (this.cachedWindows.TryGetValue(new Tuple<string, bool>(windowName, isCgScaled), out cachedWindow) && cachedWindow.Item2 == length) {
					window = cachedWindow.Item1;
				} else {
					// The finally block sets the event again even if generateWindow throws; in
					// that case nothing is stored.
					this.isCacheIdle.Reset();
					try {
						window = AllocateWindowBuffer(length);
						generateWindow.Invoke(window, length);

						// StoreWindow takes lockObj again, which succeeds because Monitor locks
						// are re-entrant. A null or blank windowName passes the lookup and is
						// rejected only here, after the window has been generated.
						StoreWindow(windowName, window, length, isCgScaled);
					} finally {
						this.isCacheIdle.Set();
					}
				}
			}

			// length is in window samples, so complex data must hold 2 × length doubles.
			ApplyWindowArray(sampleData, isComplex, length, window);
		}

		/// <summary>
		/// For complex data weight i multiplies both sampleData[2i] and sampleData[2i+1].
		/// </summary>
		private static void ApplyWindowArray(double[] sampleData, bool isComplex, long windowLength, double[] window) {
			if (isComplex) {
				for (var i = 0L; i < windowLength; i++) {
					var currentWindow = window[i];
					sampleData[i * 2] *= currentWindow;
					sampleData[i * 2 + 1] *= currentWindow;
				}
			} else {
				for (var i = 0L; i < windowLength; i++) {
					sampleData[i] *= window[i];
				}
			}
		}
	}
}
