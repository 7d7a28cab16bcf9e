// Written for the build: the DortaTor.CodeGeneration array and type helpers that the array-shape code calls.
namespace DortaTor.CodeGeneration.Methods
{
    using System.Collections.Generic;

    public static class ArrayHelperFunctions
    {
        /// <summary>
        /// Every index tuple of an array with the given dimension lengths, from startDimension on,
        /// in row-major order (last index fastest); a zero length gives none.
        /// </summary>
        public static IEnumerable<int[]> CartesianProductIndices(int[] dimensions, int startDimension)
        {
            if (startDimension >= dimensions.Length)
            {
                yield return new int[0];
                yield break;
            }
            for (var i = 0; i < dimensions[startDimension]; i++)
            {
                foreach (var rest in CartesianProductIndices(dimensions, startDimension + 1))
                {
                    var indices = new int[rest.Length + 1];
                    indices[0] = i;
                    rest.CopyTo(indices, 1);
                    yield return indices;
                }
            }
        }
    }
}

namespace DortaTor.CodeGeneration.Types
{
    using System;

    public static class TypeExtensions
    {
        /// <summary>
        /// Integer and floating-point types; an enum counts by its underlying type.
        /// </summary>
        public static bool IsNumericType(this Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
