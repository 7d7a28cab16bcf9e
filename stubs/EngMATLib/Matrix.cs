// Stand-in for the EngMATLib MATLAB wrapper's Matrix, which 062's InverseSincInterface uses to hand matrices to and
// from the compiled MATLAB library: only the members it calls, on the mxArray matrices of the mclmcrrt711 stand-in
// (real doubles, column order).
using System;
using System.Runtime.InteropServices;

namespace EngMATLib
{
    public class Matrix
    {
        [DllImport("mclmcrrt711.dll")]
        private static extern IntPtr mxCreateDoubleMatrix_proxy(UIntPtr rows, UIntPtr cols, int complexity);

        [DllImport("mclmcrrt711.dll")]
        private static extern IntPtr mxGetPr_proxy(IntPtr array);

        [DllImport("mclmcrrt711.dll")]
        private static extern UIntPtr mxGetM_proxy(IntPtr array);

        [DllImport("mclmcrrt711.dll")]
        private static extern UIntPtr mxGetN_proxy(IntPtr array);

        private readonly IntPtr array;

        /// <summary>A new MATLAB matrix holding the values.</summary>
        public Matrix(double[,] values)
        {
            int rows = values.GetLength(0), cols = values.GetLength(1);
            array = mxCreateDoubleMatrix_proxy((UIntPtr)rows, (UIntPtr)cols, 0);
            var columnOrder = new double[rows * cols];
            for (int c = 0; c < cols; c++)
                for (int r = 0; r < rows; r++)
                    columnOrder[c * rows + r] = values[r, c];
            Marshal.Copy(columnOrder, 0, mxGetPr_proxy(array), columnOrder.Length);
        }

        /// <summary>The MATLAB matrix at this address (as a library function returns it).</summary>
        public Matrix(IntPtr array)
        {
            this.array = array;
        }

        public int Rows => (int)mxGetM_proxy(array);

        public int Cols => (int)mxGetN_proxy(array);

        public double this[int row, int col]
        {
            get
            {
                if (row < 0 || row >= Rows || col < 0 || col >= Cols)
                    throw new IndexOutOfRangeException();
                var value = new double[1];
                Marshal.Copy(mxGetPr_proxy(array) + (col * Rows + row) * sizeof(double), value, 0, 1);
                return value[0];
            }
        }

        public static explicit operator IntPtr(Matrix matrix)
        {
            return matrix.array;
        }
    }
}
