/*
 * Computes power spectra, meaning squared magnitudes per bin, of real or interleaved complex
 * sample arrays. Two native libraries are used: FFTW through plan, execute and destroy calls, and
 * an in-place transform exported by a separate DLL. Each public method scales the input by
 * 2/length before the transform, to give a single-sided spectrum. The FFTW calls are serialized by
 * one static lock. Each builds a plan on pinned arrays, fills the input only after planning,
 * executes, and then frees the plan and the pins before it reads the results.
 */
using System.Runtime.InteropServices;

enum fftw_r2r_kind
{
    FFTW_R2HC=0, FFTW_HC2R=1, FFTW_DHT=2,
    FFTW_REDFT00=3, FFTW_REDFT01=4, FFTW_REDFT10=5, FFTW_REDFT11=6,
    FFTW_RODFT00=7, FFTW_RODFT01=8, FFTW_RODFT10=9, FFTW_RODFT11=10
};
/// <summary>
/// FFTW's sign convention: the forward transform uses exponent sign -1.
/// </summary>
enum fftw_direction { FFTW_FORWARD = -1, FFTW_BACKWARD = +1 };

namespace FFTAnalysis
{
    public class FourierTransforms
    {
        /// <summary>
        /// Shared by both FFTW methods, because FFTW's planner functions are not thread-safe.
        /// </summary>
        private static object FFTW_Lock = new object();

        private const uint FFTW_MEASURE = (0U);
        private const uint FFTW_DESTROY_INPUT = (1U << 0);
        private const uint FFTW_UNALIGNED = (1U << 1);
        private const uint FFTW_CONSERVE_MEMORY = (1U << 2);
        private const uint FFTW_EXHAUSTIVE = (1U << 3); /* NO_EXHAUSTIVE is default */
        private const uint FFTW_PRESERVE_INPUT = (1U << 4); /* cancels FFTW_DESTROY_INPUT */
        private const uint FFTW_PATIENT = (1U << 5); /* IMPATIENT is default */
        private const uint FFTW_ESTIMATE = (1U << 6);
        private const uint FFTW_WISDOM_ONLY = (1U << 21);

        /// <summary>
        /// FFTW_ESTIMATE chooses a plan by heuristics without running trial transforms, so planning
        /// does not overwrite the pinned input array.
        /// </summary>
        private const uint FFTW_FLAGS = FFTW_ESTIMATE;

        [DllImport("FreeFFT32.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int returnOne(double foobar);

        //http://stackoverflow.com/questions/1134548/marshaling-a-multi-dimensional-array-struct-from-cs-to-cpp-to-cs-dllimport
        [DllImport("FreeFFT32.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void arrayTransform(
            ref double real
            , ref double imag
            , int n
            );

        /// <summary>
        /// Plans a complex transform of length points over interleaved real and imaginary doubles;
        /// passing ref to element 0 hands the native side a pointer to the start of the array.
        /// </summary>
        [DllImport("libfftw3-3-32.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern System.IntPtr fftw_plan_dft_1d(
            int length
            , ref double input
            , ref double output
            , int forwardOrReverse
            , uint flags
            );

        /// <summary>
        /// Plans a real-to-complex transform whose output holds length/2 + 1 complex values, stored
        /// as interleaved doubles.
        /// </summary>
        [DllImport("libfftw3-3-32.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern System.IntPtr fftw_plan_dft_r2c_1d(
            int length
            , ref double input
            , ref double output
            , uint flags
            );

        [DllImport("libfftw3-3-32.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void fftw_execute(System.IntPtr plan);

        [DllImport("libfftw3-3-32.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void fftw_destroy_plan(System.IntPtr plan);

        /// <summary>
        /// The input alternates real and imaginary parts, so L doubles give an L/2-point transform
        /// and L/2 power bins: 8 doubles give 4 outputs. Scaling by 2/L equals 2/(L/2) divided by
        /// 2.
        /// </summary>
        public static double[] ComplexFFTW(double[] interleavedNormalizedSignal)
        {
            if (null == interleavedNormalizedSignal)
                throw new System.Exception("Complex FFTW input data was null.");
            int length = interleavedNormalizedSignal.Length;
            if ((length % 2) != 0)
                throw new System.Exception("Complex FFTW interleaved signal was not even length.");
            double[] result = new double[length / 2];
            
            lock (FFTW_Lock)
            {
                double[] input = new double[length];
                double[] output = new double[length];

                //http://www.fftw.org/fftw3_doc/Complex_002dformat-DFTs.html#Complex_002dformat-DFTs
                int forwardOrReverse = (int)fftw_direction.FFTW_FORWARD; // forward is -1, reverse is 1

                //http://www.fftw.org/fftw3_doc/Complex-One_002dDimensional-DFTs.html#Complex-One_002dDimensional-DFTs
                GCHandle inputHandle = GCHandle.Alloc(input, GCHandleType.Pinned);
                // Both arrays stay pinned from planning until after execution, so the GC cannot
                // move memory the plan points to.
                GCHandle outputHandle = GCHandle.Alloc(output, GCHandleType.Pinned);
                // The plan is made before the input is filled, so the planner never sees or
                // changes the sample values.
                System.IntPtr plan = fftw_plan_dft_1d(length / 2, ref input[0], ref output[0], forwardOrReverse, FFTW_FLAGS);

                // popul plan
                //http://www.fftw.org/fftw3_doc/Dummy-Arrays.html#Dummy-Arrays
                for (int idx = 0; idx < length; ++idx)
                    input[idx] = (2.0 /* scale for single-sided */ 
                        * interleavedNormalizedSignal[idx] / length);

                // run plan
                fftw_execute(plan);
                // The plan is destroyed before the pins are released, so native code never keeps
                // pointers into arrays that can move.
                fftw_destroy_plan(plan);
                inputHandle.Free();
                outputHandle.Free();

                // Each bin is re² + im², a power and not a magnitude.
                for (int idx = 0; idx < length / 2; ++idx)
                    result[idx]
                        = output[2 * idx] * output[2 * idx]
                        + output[2 * idx + 1] * output[2 * idx + 1];
            }

            return result;
        }

        /// <summary>
        /// The result has one entry per input sample. FFTW writes only length/2 + 1 complex values,
        /// and the output array starts zeroed. With length 8, result[0..4] hold power and
        /// result[5..7] stay 0.
        /// </summary>
        public static double[] RealFFTW(double[] normalizedSignal)
        {
            if (null == normalizedSignal)
                throw new System.Exception("Real FFTW input data was null.");
            int length = normalizedSignal.Length;
            double[] result = new double[length];
            
            lock (FFTW_Lock)
            {
                // assert that length is more than 2 * actualOutputLength
                double[] input = new double[length + 1];
                // Sized so that reading output[2*idx + 1] for each idx below length stays in
                // bounds.
                double[] output = new double[(length * 2) + 1];
                
                //http://www.fftw.org/fftw3_doc/Real_002ddata-DFTs.html#Real_002ddata-DFTs
                //http://www.fftw.org/fftw3_doc/Planner-Flags.html#Planner-Flags
                GCHandle inputHandle = GCHandle.Alloc(input, GCHandleType.Pinned);
                GCHandle outputHandle = GCHandle.Alloc(output, GCHandleType.Pinned);
                System.IntPtr plan = fftw_plan_dft_r2c_1d(length, ref input[0], ref output[0], FFTW_FLAGS);

                // popul plan
                //http://www.fftw.org/fftw3_doc/Dummy-Arrays.html#Dummy-Arrays
                for (int idx = 0; idx < length; ++idx)
                    input[idx] = (2.0 /* scale for single-sided */ 
                        * normalizedSignal[idx] / length);

                // run plan
                fftw_execute(plan);
                fftw_destroy_plan(plan);
                inputHandle.Free();
                outputHandle.Free();

                //http://www.fftw.org/fftw3_doc/DFTs-of-Real-Data.html
                //    output[0] was 32bit int cast as double, meaning it was DC aka 0 Hz
                //    output[length] was 32bit int cast as double, meaning it was Fs/2
                //    subsequent outputs where imaginary doubles in form of AABBCCDD...
                for (int idx = 0; idx < length; ++idx)
                    result[idx]
                        = output[2 * idx] * output[2 * idx]
                        + output[2 * idx + 1] * output[2 * idx + 1];

                //http://www.fftw.org/fftw3_doc/The-1d-Real_002ddata-DFT.html#The-1d-Real_002ddata-DFT
                if (0 != result.Length)
                {
                    // The DC bin and the Nyquist bin occur only once in the spectrum, so the
                    // doubled single-sided scale, which is 4 after squaring, is taken back out for
                    // them.
                    result[0] /= 4.0;
                    result[length / 2] /= 4.0;
                }
            }

            return result;
        }


        /// <summary>
        /// Scales the samples and passes an all-zero imaginary array, so the result is the full
        /// two-sided power spectrum with one bin per sample.
        /// </summary>
        public static double[] RealFreeFFT(double[] normalizedSignal)
        {
            if (null == normalizedSignal)
                throw new System.Exception("Real FFTW input data was null.");
            int length = normalizedSignal.Length;
            
            double[] realInput = new double[length];
            for (int idx = 0; idx < length; ++idx)
                realInput[idx] = (2.0 /* scale for single-sided */ 
                    * normalizedSignal[idx] / length);
            return InnerFreeFFT(realInput, new double[length], length);
        }


        /// <summary>
        /// Splits the interleaved input into separate real and imaginary arrays for the in-place
        /// transform; L doubles give L/2 bins.
        /// </summary>
        public static double[] ComplexFreeFFT(double[] interleavedNormalizedSignal)
        {
            if (null == interleavedNormalizedSignal)
                throw new System.Exception("Complex FFTW input data was null.");
            int length = interleavedNormalizedSignal.Length;
            if ((length % 2) != 0)
                throw new System.Exception("Complex FFTW interleaved signal was not even length.");
            
            double[] realInput = new double[length / 2];
            double[] imagInput = new double[length / 2];
            for (int idx = 0; idx < length / 2; ++idx)
            {
                realInput[idx] = (2.0 /* scale for single-sided */
                    * interleavedNormalizedSignal[2 * idx] / length);
                imagInput[idx] = (2.0 /* scale for single-sided */
                    * interleavedNormalizedSignal[2 * idx + 1] / length);
            }
            return InnerFreeFFT(realInput, imagInput, length / 2);
        }

        /// <summary>
        /// The native transform writes its result back into both input arrays, which are then
        /// squared and summed bin by bin; an empty array throws when element 0 is referenced.
        /// </summary>
        private static double[] InnerFreeFFT(double[] realInput, double[] imagInput, int length)
        {
            double[] result = new double[length];

            arrayTransform(ref realInput[0], ref imagInput[0], length);

            for (int i = 0; i < length; i++)
            {
                result[i] = realInput[i] * realInput[i] + imagInput[i] * imagInput[i];
            }

            return result;
        }
    }
}
