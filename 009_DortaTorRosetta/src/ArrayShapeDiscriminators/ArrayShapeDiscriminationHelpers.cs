using System;

namespace DortaTor.Rosetta
{
    /// <summary>
    /// How the elements of an array are laid out: one flat row, a rectangular block of rows, or an
    /// array of arrays.
    /// </summary>
    public enum ArrayShape
    {
        ONE_DIMENSIONAL,
        MULTI_DIMENSIONAL,
        JAGGED
    }
}

namespace DortaTor.Rosetta.ArrayShapeDiscriminators
{
    public static class ArrayShapeDiscriminationHelpers
    {
        /// <summary>
        /// A rank above one is multi-dimensional; a flat array whose elements are arrays is jagged.
        /// </summary>
        public static ArrayShape GetArrayShape(Array array)
        {
            if (array.Rank > 1) return ArrayShape.MULTI_DIMENSIONAL;
            return array.GetType().GetElementType().IsArray ? ArrayShape.JAGGED : ArrayShape.ONE_DIMENSIONAL;
        }
    }
}
