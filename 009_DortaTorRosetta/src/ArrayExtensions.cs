/*
 * Lets an array of any rank be enumerated by index tuples and by element, so multidimensional
 * arrays can be walked uniformly.
 */
using DortaTor.CodeGeneration.Methods;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Rosetta
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// For example, a 2-by-3 array gives [2, 3].
        /// </summary>
        public static int[] Dimensions(this Array self) => Enumerable.Range(0, self.Rank).Select(r => self.GetLength(r)).ToArray();

        public static IEnumerable<int[]> AllIndices(this Array self) => ArrayHelperFunctions.CartesianProductIndices(Dimensions(self), 0);

        public static IEnumerable<object> AllElements(this Array self) => AllIndices(self).Select(i => self.GetValue(i));
    }
}
