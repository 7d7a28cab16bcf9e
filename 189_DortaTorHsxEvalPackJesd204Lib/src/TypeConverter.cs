/*
 * Converts a jagged array of T samples into 16-bit values with a function the caller supplies, run
 * as one IProcessStep.
 */
using System;

namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    public class TypeConverter<T> : ITypeConverter<T>, IProcessStep<ushort[][]>
    {
        private T[][] vectors;
        private IJesd204LinkParams jesd204Params;
        private Func<T, ushort> typeConverter;

        public TypeConverter(T[][] vectors, IJesd204LinkParams jesd204Params, Func<T, ushort> typeConverter)
        {
            this.vectors = vectors;
            this.jesd204Params = jesd204Params;
            this.typeConverter = typeConverter;
        }

        /// <summary>
        /// Each call builds new output arrays and leaves the stored vectors unchanged.
        /// </summary>
        public ushort[][] Execute()
        {
            // The row count comes from vectors, but every row's length is taken from row 0. A
            // shorter row therefore throws, and a longer one is cut off.
            int numLanes = vectors.GetLength(0);
            int vectLength = vectors[0].Length;

            ushort[][] output16b = new ushort[numLanes][];
            for (int lane = 0; lane < numLanes; lane++)
            {
                output16b[lane] = new ushort[vectLength];
                for (int i = 0; i < vectLength; i++)
                {
                    output16b[lane][i] = typeConverter(vectors[lane][i]) ;
                }
            }

            return output16b;
        }
    }
}
