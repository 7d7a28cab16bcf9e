/*
 * Helpers that flatten per-link lane arrays into one sequence and convert each array's samples
 * into 16-bit values.
 */
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Keeps link-major order, and the lane arrays are added by reference, not copied.
        /// </summary>
        public static IEnumerable<T[]> Shape<T>(this List<T[][]> linkDacVecs)
        {
            List<T[]> shaped = new List<T[]>();
            foreach (T[][] link in linkDacVecs)
            {
                foreach (T[] lane in link)
                {
                    shaped.Add(lane);
                }
            }

            return shaped;
        }

        /// <summary>
        /// Builds every converted array right away, one output array per input array, in input
        /// order.
        /// </summary>
        public static IEnumerable<ushort[]> To16Bit<T>(this  IEnumerable<T[]> dacVectors, Func<T, ushort> sampleConvert)
        {
            List<ushort[]> output = new List<ushort[]>();
            foreach (T[] lane in dacVectors)
            {
                output.Add(lane.Select(sampleConvert).ToArray(lane.Count()));
            }

            return output;
        }
    }
}
