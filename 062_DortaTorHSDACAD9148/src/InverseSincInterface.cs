using EngMATLib;
using System;
using System.Runtime.InteropServices;

namespace DortaTor.HSDAC.AD9148
{
    // This class is used to instanciate the interface with Matlab DLL calls.
    // All data passed to the Matlab functions and provieded by the Matlab function is implemented as an array
    public static class InverseSincInterface
    {
        [DllImport("mclmcrrt711.dll")]
        private static extern bool mclInitializeApplication_proxy(
            string options,
            int count);

        [DllImport("mclmcrrt711.dll")]
        private static extern void mclTerminateApplication_proxy();

        [DllImport("mclmcrrt711.dll")]
        private static extern bool mclIsMCRInitialized_proxy();

        #region Imported Functions

        [DllImport("InverseSincFilter.dll")]
        private static extern void InverseSincFilterInitialize();

        [DllImport("InverseSincFilter.dll")]
        private static extern void InverseSincFilterTerminate();

        /// <summary>
        /// The entry point is bound by ordinal, so it must match the export table of this exact
        /// library build.
        /// </summary>
        [DllImport("InverseSincFilter.dll", EntryPoint = "#7")]
        private static extern bool mlfInverseSincFilter(int nargout, out IntPtr coefs_real, out IntPtr coefs_imag, out IntPtr freq_response_x, out IntPtr freq_response_y, out IntPtr compensated_x, out IntPtr compensated_y, IntPtr fdac, IntPtr fc, IntPtr bitmask);

        #endregion Imported Functions
        // This function initializes the DLL used for calculating the inverse sinc filter coefficients. This function must be called first.
        public static void Initialize()
        {
            // The runtime must be up before the library's own initializer runs.
            mclInitializeApplication_proxy(null, 0);
            InverseSincFilterInitialize();
        }
        // This function is called to calculate the coefficients. The following parameters are used:
        // fDac: The dac sample rate in Hz (typically 3000000000)
        // fC: The upper edge 3dB frequency (typically 1500000000)
        // interpolation: The interpolation (2 to 24 is supported. If in doubt, use 8)
        // The remaining parameters are the complex coefficients and data for plotting the frequency responses are returned
        public static double[,] CalculateCoefficients(double fDac, double fC, int interpolation,out double[] FreqResponse_x, out double[] FreqResponse_y, out double[] CompensatedResponse_x, out double[] CompensatedResponse_y)
        {
            IntPtr ptr1=new IntPtr (),ptr2=new IntPtr(),ptr3 = new IntPtr(), ptr4 = new IntPtr(), ptr5 = new IntPtr(), ptr6 = new IntPtr();
            Matrix InputFdac = new Matrix(new double[1,1] { { fDac } });
            Matrix InputFc = new Matrix(new double[1, 1] { { fC } });
            // The interpolation value is passed as a double inside a 1x1 matrix, like the two
            // frequencies, because every input to the library function is a matrix.
            Matrix InputIntp = new Matrix(new double[1, 1] { { interpolation} });
            //Call the Matlab DLL
            mlfInverseSincFilter(6, out ptr1, out ptr2, out ptr3, out ptr4, out ptr5, out ptr6, (IntPtr)InputFdac, (IntPtr)InputFc, (IntPtr)InputIntp); 
            // The native call's bool result is ignored; a failed call is detected only by one of
            // the six outputs still being IntPtr.Zero, so all six are checked before any is
            // wrapped.
            if (ptr1 == IntPtr.Zero || ptr2 == IntPtr.Zero || ptr3 == IntPtr.Zero || ptr4 == IntPtr.Zero || ptr5 == IntPtr.Zero || ptr6 == IntPtr.Zero)
                throw new Exception("No data was returned from the MATLAB DLL");
            //Convert I&Q coefficients back to .Net format            
            Matrix CoefReal = new Matrix(ptr1);
            Matrix CoefImag = new Matrix(ptr2);
            // Row 0 holds the real parts and row 1 the imaginary parts; the column count is taken
            // from the real matrix, so the imaginary matrix must have no more columns than that or
            // the second loop runs past the array.
            double[,] rCoeff = new double[2, CoefReal.Cols];
            for(int i=0;i<CoefReal.Cols;i++)
                 rCoeff[0,i]=CoefReal[0,i];
            for (int i = 0; i < CoefImag.Cols; i++)
                rCoeff[1, i] = CoefImag[0, i];
            //Convert response X/Y data back to .Net format
            Matrix FreqResX = new Matrix(ptr3);
            Matrix FreqResY = new Matrix(ptr4);
            FreqResponse_x = new double[FreqResX.Cols];
            for (int i = 0; i < FreqResX.Cols; i++)
                FreqResponse_x[i] = FreqResX[0, i];
            // The x curves are read as row vectors (columns of row 0) but the y curves as column
            // vectors (rows of column 0); swapping these reads only the first element.
            FreqResponse_y = new double[FreqResY.Rows];
            for (int i = 0; i < FreqResY.Rows; i++)
                FreqResponse_y[i] = FreqResY[i,0];
            //Convert Compensated response X/Y data back to .Net format
            Matrix CompResponseX = new Matrix(ptr5);
            Matrix CompResporesY = new Matrix(ptr6);
            CompensatedResponse_x = new double[CompResponseX.Cols];
            for (int i = 0; i < CompResponseX.Cols; i++)
                CompensatedResponse_x[i] = CompResponseX[0, i];
            CompensatedResponse_y = new double[CompResporesY.Rows];
            for (int i = 0; i < CompResporesY.Rows; i++)
                CompensatedResponse_y[i] = CompResporesY[i, 0];
            return rCoeff;
        }
        // Call terminate when computation is complete
        public static void Terminate()
        {
             // Shutdown runs in the reverse order of Initialize: the library first, then the
             // runtime.
             InverseSincFilterTerminate();
             mclTerminateApplication_proxy();
        }       
    }
}
