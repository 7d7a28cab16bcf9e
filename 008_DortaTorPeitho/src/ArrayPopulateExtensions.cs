/*
 * Adds extension methods that fill arrays in place, creating one value per element, and return the
 * same array so a call can be chained onto the array's creation. The 2D and 3D overloads loop over
 * each dimension from zero. The PopulateNDim overloads take arrays of any rank and hand each index
 * tuple to a recursive walker. The 1D overloads can build elements through Activator, from
 * constructor arguments or from a provider.
 */
namespace DortaTor.Peitho
{
    using System;

    public static class ArrayPopulateExtensions
    {
        /// <summary>
        /// Each cell gets its own new T, filled row by row: the first dimension is the outer loop
        /// and the second is the inner one.
        /// </summary>
        public static T[,] Populate<T>(this T[,] array) where T : new()
        {
            for (var y = 0; y < array.GetLength(0); y++)
            {
                for (var x = 0; x < array.GetLength(1); x++)
                    array[y, x] = new T();
            }
            return array;
        }

        /// <summary>
        /// The provider runs once per cell in row-major order; a 2x3 array calls it 6 times.
        /// </summary>
        public static T[,] Populate<T>(this T[,] array, Func<T> provider)
        {
            for (var y = 0; y < array.GetLength(0); y++)
            {
                for (var x = 0; x < array.GetLength(1); x++)
                    array[y, x] = provider();
            }
            return array;
        }

        public static T[,,] Populate<T>(this T[,,] array) where T : new()
        {
            for (var y = 0; y < array.GetLength(0); y++)
            {
                for (var x = 0; x < array.GetLength(1); x++)
                    for (var z = 0; z < array.GetLength(2); z++)
                        array[y, x, z] = new T();
            }
            return array;
        }

        public static T[,,] Populate<T>(this T[,,] array, Func<T> provider)
        {
            for (var y = 0; y < array.GetLength(0); y++)
            {
                for (var x = 0; x < array.GetLength(1); x++)
                    for (var z = 0; z < array.GetLength(2); z++)
                        array[y, x, z] = provider ();
            }
            return array;
        }

        /// <summary>
        /// SetValue boxes the provider's result and throws InvalidCastException if T does not fit
        /// the array's element type.
        /// </summary>
        public static Array PopulateNDim<T>(this Array array, Func<T> provider)
        {
            IterateNDimArray(array, (a, indices) => a.SetValue(provider(), indices));

            return array;
        }

        public static Array PopulateNDim<T>(this Array array) where T : new()
        {
            IterateNDimArray(array, (a, indices) => a.SetValue(new T(), indices));

            return array;
        }

        /// <summary>
        /// Recursion goes one level per dimension and reuses a single indices array, so the action
        /// must not keep it. For bounds [0..1, 0..2] the visits are (0,0), (0,1), (0,2), (1,0), and
        /// so on. Using GetLowerBound lets arrays that do not start at zero work. An empty
        /// dimension has an upper bound below its lower bound, so nothing is visited.
        /// </summary>
        private static void IterateNDimArray(Array array, Action<Array, long[]> action, int dim = 0, long[] indices = null)
        {
            indices = indices ?? new long[array.Rank];

            var lastDim = dim + 1 == array.Rank;

            if (lastDim)
            {
                for (var i = array.GetLowerBound(dim); i <= array.GetUpperBound(dim); i++)
                {
                    indices[dim] = i;
                    action(array, indices);
                }
            }
            else
            {
                for (var i = array.GetLowerBound(dim); i <= array.GetUpperBound(dim); i++)
                {
                    indices[dim] = i;
                    IterateNDimArray(array, action, dim + 1, indices);
                }
            }
        }

        #region Populate 1D Arrays

        public static T[] Populate<T>(this T[] array) where T : new()
        {
            for (var i = 0; i < array.Length; i++)
                array[i] = Activator.CreateInstance<T>();

            return array;
        }

        /// <summary>
        /// The same argument objects go to the matching constructor for every element. Activator
        /// throws MissingMethodException if no constructor matches.
        /// </summary>
        public static T[] Populate<T>(this T[] array, params object[] arguments)
        {
            for (var i = 0; i < array.Length; i++)
                array[i] = (T)Activator.CreateInstance(typeof(T), arguments);

            return array;
        }

        public static T[] Populate<T>(this T[] array, Func<T> provider)
        {
            for (var i = 0; i < array.Length; i++)
                array[i] = provider();

            return array;
        }



        #endregion
    }
}
