/*
 * Turns normalized time-domain samples into power spectra (re² + im² per bin), with optional
 * phase, through the native FFTW or FreeFFT libraries. Is64Bit picks the 32- or 64-bit DLL for
 * each call. Each FFTW path takes a static lock, pins its arrays, builds a plan, fills the input
 * after planning, executes, destroys the plan, unpins the arrays and returns any borrowed buffers.
 * Every path scales the input by 2 / length before transforming.
 */
using System;
using System.Runtime.InteropServices;

namespace DortaTor.Analysis.Fft {
	public class FourierTransforms {
		#region "FFTW -- External Methods"
		// Values of the flags in fftw3.h
		private const UInt32 FFTW_MEASURE = 0U;
		/// <summary>
		/// Bit values matching fftw3.h; flags combine by OR.
		/// </summary>
		private const UInt32 FFTW_DESTROY_INPUT = 1U;
		private const UInt32 FFTW_UNALIGNED = 2U;
		private const UInt32 FFTW_CONSERVE_MEMORY = (1U << 2);
		private const UInt32 FFTW_EXHAUSTIVE = (1U << 3);  /* NO_EXHAUSTIVE is default */
		private const UInt32 FFTW_PRESERVE_INPUT = (1U << 4);  /* cancels FFTW_DESTROY_INPUT */
		private const UInt32 FFTW_PATIENT = (1U << 5);  /* IMPATIENT is default */
		private const UInt32 FFTW_ESTIMATE = (1U << 6);
		private const UInt32 FFTW_WISDOM_ONLY = (1U << 21);

		/// <summary>
		/// FFTW_ESTIMATE builds a plan heuristically without trial runs, so planning does not
		/// overwrite the arrays and is cheap enough for one plan per call.
		/// </summary>
		const UInt32 FFTW_FLAGS = FFTW_ESTIMATE;

		#region Free-FFT

		/// <summary>
		/// arrayTransform works in place on separate real and imaginary arrays; passing ref to
		/// element 0 hands over the array's address.
		/// </summary>
		[DllImport("FreeFFT32.dll", EntryPoint = "returnOne", CallingConvention = CallingConvention.Cdecl)]
		protected static extern int returnOne_32(double foobar);
		[DllImport("FreeFFT32.dll", EntryPoint = "arrayTransform", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void arrayTransform_32(ref double real, ref double imag, int n);
		[DllImport("FreeFFT64.dll", EntryPoint = "returnOne", CallingConvention = CallingConvention.Cdecl)]
		protected static extern int returnOne_64(double foobar);
		[DllImport("FreeFFT64.dll", EntryPoint = "arrayTransform", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void arrayTransform_64(ref double real, ref double imag, int n);

		#endregion /* Free-FFT */

		#region 32-bit
		/// <summary>
		/// Input and output go in as refs to their first elements, so the callers pin both arrays
		/// for as long as the plan holds those addresses.
		/// </summary>
		[DllImport("lib/libfftw3-3-32.dll", EntryPoint = "fftw_plan_dft_1d", CallingConvention = CallingConvention.Cdecl)]
		protected static extern IntPtr fftw_plan_dft_1d_32(int length, ref Double input, ref Double output, int forwardOrReverse, UInt32 flags);
		[DllImport("lib/libfftw3-3-32.dll", EntryPoint = "fftw_plan_dft_r2c_1d", CallingConvention = CallingConvention.Cdecl)]
		protected static extern IntPtr fftw_plan_dft_r2c_1d_32(int length, ref Double input, ref Double output, UInt32 flags);
		[DllImport("lib/libfftw3-3-32.dll", EntryPoint = "fftw_execute", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void fftw_execute_32(IntPtr plan);
		[DllImport("lib/libfftw3-3-32.dll", EntryPoint = "fftw_destroy_plan", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void fftw_destroy_plan_32(IntPtr plan);
		#endregion /* 32-bit */

		#region 64-bit
		[DllImport("lib/libfftw3-3-64.dll", EntryPoint = "fftw_plan_dft_1d", CallingConvention = CallingConvention.Cdecl)]
		protected static extern IntPtr fftw_plan_dft_1d_64(int length, ref Double input, ref Double output, int forwardOrReverse, UInt32 flags);
		[DllImport("lib/libfftw3-3-64.dll", EntryPoint = "fftw_plan_dft_r2c_1d", CallingConvention = CallingConvention.Cdecl)]
		protected static extern IntPtr fftw_plan_dft_r2c_1d_64(int length, ref Double input, ref Double output, UInt32 flags);
		[DllImport("lib/libfftw3-3-64.dll", EntryPoint = "fftw_execute", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void fftw_execute_64(IntPtr plan);
		[DllImport("lib/libfftw3-3-64.dll", EntryPoint = "fftw_destroy_plan", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void fftw_destroy_plan_64(IntPtr plan);
		#endregion /* 64-bit */
		#endregion "FFTW -- External Methods"

		/// <summary>
		/// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, which decides which DLL set
		/// the static externs load from.
		/// </summary>
		public static bool Is64Bit() {
			return IntPtr.Size == 8;
		}

		/// <summary>
		/// The FFTW planner is not thread-safe, so every FFTW plan, execute and destroy sequence
		/// runs under this one lock.
		/// </summary>
		private static System.Object FFTW_Lock = new System.Object();

		/// <summary>
		/// The input is interleaved re, im pairs, so N = length / 2 complex points go in and N
		/// power bins come out. A non-null phaseSpectrum must hold at least N values.
		/// </summary>
		public static double[] ComplexFFTW(double[] interleavedNormalizedSignal, double[] phaseSpectrum = null, IBufferProvider<double> bufferProvider = null) {
			if (interleavedNormalizedSignal == null) {
				throw new Exception("Complex FFTW input data was null.");
			}
			int length = interleavedNormalizedSignal.Length;
			// An odd count would leave a real part without its imaginary partner.
			if (length % 2 != 0) {
				throw new Exception("Complex FFTW interleaved signal was not even length.");
			}

			double[] amplitudeSpectrum = new double[length / 2];

			lock (FFTW_Lock) {
				// Working arrays come from the buffer provider when one is given.
				double[] input = bufferProvider != null ? bufferProvider.GetBuffer(length, false) : new double[length];
				double[] output = bufferProvider != null ? bufferProvider.GetBuffer(length, false) : new double[length];
				// -1 is FFTW's forward transform sign.
				int direction = -1;

				IntPtr plan;
				// Pinning keeps the garbage collector from moving the arrays while native code
				// holds their addresses.
				GCHandle inputHandle = GCHandle.Alloc(input, GCHandleType.Pinned);
				GCHandle outputHandle = GCHandle.Alloc(output, GCHandleType.Pinned);

				if (Is64Bit()) {
					// The plan length counts complex points, not doubles.
					plan = fftw_plan_dft_1d_64(length / 2, ref input[0], ref output[0], direction, FFTW_FLAGS);
				} else {
					plan = fftw_plan_dft_1d_32(length / 2, ref input[0], ref output[0], direction, FFTW_FLAGS);
				}

				// With length counting doubles, 2 / length equals 1 / N. For example, length 8
				// gives N = 4 and a factor of 0.25, so a unit complex tone lands as magnitude 1,
				// power 1, in its bin.
				for (int i = 0; i < length; i++) {
					input[i] = 2 * interleavedNormalizedSignal[i] / length;
				}

				if (Is64Bit()) {
					fftw_execute_64(plan);
					// Each plan serves one execution and is destroyed at once, so no native plan
					// outlives the call.
					fftw_destroy_plan_64(plan);
				} else {
					fftw_execute_32(plan);
					fftw_destroy_plan_32(plan);
				}
				inputHandle.Free();
				outputHandle.Free();

				for (int i = 0; i < length / 2; i++) {
					double realPart = output[2 * i];
					double imagPart = output[(2 * i) + 1];
					// Power per bin. The phase is atan2(im, re) in radians, from -π to π.
					amplitudeSpectrum[i] = realPart * realPart + imagPart * imagPart;
					if (phaseSpectrum != null) {
						phaseSpectrum[i] = Math.Atan2(imagPart, realPart);
					}
				}
				ReleaseBuffers(bufferProvider, input, output);
			}
			return amplitudeSpectrum;
		}

		/// <summary>
		/// Real-to-complex transform of length real samples, returning a length-sized power array.
		/// Only bins 0 through length / 2 carry computed values.
		/// </summary>
		public static double[] RealFFTW(double[] normalizedSignal, double[] phaseSpectrum = null, IBufferProvider<double> bufferProvider = null) {
			if (normalizedSignal == null) {
				throw new Exception("Real FFTW input data was null.");
			}
			int length = normalizedSignal.Length;
			double[] amplitudeSpectrum = new double[length];

			lock (FFTW_Lock) {
				double[] input = bufferProvider != null ? bufferProvider.GetBuffer(length + 1, false) : new double[length + 1];
				// r2c writes length/2 + 1 complex values. The array is sized for 2 * length + 1
				// doubles, so the read loop below stays in bounds; the rest must read as zero.
				double[] output = bufferProvider != null ? bufferProvider.GetBuffer(length * 2 + 1, true) : new double[length * 2 + 1];

				IntPtr plan;
				GCHandle inputHandle = GCHandle.Alloc(input, GCHandleType.Pinned);
				GCHandle outputHandle = GCHandle.Alloc(output, GCHandleType.Pinned);
				if (Is64Bit()) {
					plan = fftw_plan_dft_r2c_1d_64(length, ref input[0], ref output[0], FFTW_FLAGS);
				} else {
					plan = fftw_plan_dft_r2c_1d_32(length, ref input[0], ref output[0], FFTW_FLAGS);
				}

				for (int i = 0; i < length; i++) {
					// A real sine of amplitude A splits into two peaks of A · length / 2 at ±f.
					// Scaling by 2 / length puts A at +f. For example, length 1024 and A = 1 gives
					// 512 · 2 / 1024 = 1, power 1.
					input[i] = 2 * normalizedSignal[i] / length;
				}

				if (Is64Bit()) {
					fftw_execute_64(plan);
					fftw_destroy_plan_64(plan);
				} else {
					fftw_execute_32(plan);
					fftw_destroy_plan_32(plan);
				}
				inputHandle.Free();
				outputHandle.Free();

				//Corrects DC and Nyquist Zone component amplitude
				
				for (int i = 0; i < length; i++) {
					double realPart = output[2 * i];
					double imagPart = output[(2 * i) + 1];
					amplitudeSpectrum[i] = realPart * realPart + imagPart * imagPart;
					if (phaseSpectrum != null) {
						phaseSpectrum[i] = Math.Atan2(imagPart, realPart);
					}
				}
				// DC and the Nyquist bin have no mirrored partner, so the factor of 2 applied
				// above doubles their amplitude. Dividing the power by 4 halves it back. The guard
				// skips empty input.
				if (amplitudeSpectrum.Length != 0) {
					amplitudeSpectrum[0] = amplitudeSpectrum[0] / 4.0;
					amplitudeSpectrum[length / 2] = amplitudeSpectrum[length / 2] / 4.0;
				}
				ReleaseBuffers(bufferProvider, input, output);
			}

			return amplitudeSpectrum;
		}

		/// <summary>
		/// Does nothing when no provider was given, since the arrays were then freshly allocated.
		/// </summary>
		private static void ReleaseBuffers(IBufferProvider<double> bufferProvider, double[] input, double[] output) {
			if (bufferProvider != null) {
				bufferProvider.ReleaseBuffer(input);
				bufferProvider.ReleaseBuffer(output);
			}
		}

		/// <summary>
		/// Copies the scaled samples into a real array with a zero imaginary array and runs a full
		/// complex transform of length points. All length power bins come back, with the DC and
		/// Nyquist bins left as computed.
		/// </summary>
		public static double[] RealFreeFFT(double[] normalizedSignal) {
			if (normalizedSignal == null) {
				throw new Exception("Real FFTW input data was null.");
			}
			int length = normalizedSignal.Length;

			double[] realInputNormed = new double[length];
			double[] imagInputNormed = new double[length];

			for (int i = 0; i < length; i++) {
				realInputNormed[i] = 2 * normalizedSignal[i] / length;
			}
			return InnerFreeFFT(realInputNormed, imagInputNormed, length);
		}

		/// <summary>
		/// Splits the interleaved pairs into separate real and imaginary arrays. The 2 / length
		/// factor is 1 / N here as well, for N = length / 2 points.
		/// </summary>
		public static double[] ComplexFreeFFT(double[] interleavedNormalizedSignal) {
			if (interleavedNormalizedSignal == null) {
				throw new Exception("Complex FFTW input data was null.");
			}
			int length = interleavedNormalizedSignal.Length;
			if (length % 2 != 0) {
				throw new Exception("Complex FFTW interleaved signal was not even length.");
			}

			double[] realInput = new double[length/2];
			double[] imagInput = new double[length/2];

			for (int i = 0; i < length / 2; i++) {
				realInput[i] = 2 * interleavedNormalizedSignal[2*i] / length;
				imagInput[i] = 2 * interleavedNormalizedSignal[2*i+1] / length;
			}
			return InnerFreeFFT(realInput, imagInput, length/2);
		}

		/// <summary>
		/// The native call overwrites both arrays with the transform, and the power is then read
		/// from them. No lock is taken on this path.
		/// </summary>
		private static double[] InnerFreeFFT(double[] realInput, double[] imagInput, int length) {
			if (Is64Bit()) {
				arrayTransform_64(ref realInput[0], ref imagInput[0], length);
			} else {
				arrayTransform_32(ref realInput[0], ref imagInput[0], length);
			}
			double[] amplitudeSpectrum = new double[length];
			for (int i = 0; i < length; i++) {
				//Amplitude Spectrum Equation
				amplitudeSpectrum[i] = realInput[i] * realInput[i] + imagInput[i] * imagInput[i];
			}
			return amplitudeSpectrum;
		}
	}
}
