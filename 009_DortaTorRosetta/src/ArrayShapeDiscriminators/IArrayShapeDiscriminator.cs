/*
 * Declares the two array shapes, the contract for choosing a shape and a vertical array's
 * representative element, and the criteria flags that CriteriaArrayShapeDiscriminator reads.
 */
using System;

namespace DortaTor.Rosetta.ArrayShapeDiscriminators
{

    public enum ArrayShapes
    {
        Horizontal = 0,
        Vertical = 1
    }

    public interface IArrayShapeDiscriminator
    {
        ArrayShapes GetArrayShape(Array arr, Type elementType);
        object DefaultElementForVerticalArray(Array arr, Type elementType);
    }

    [Flags]
    public enum VerticalArrayShapeCriteria
    {

        /// <summary>
        /// ExcludeEmpty has no bits, so HasFlag on it is true for every value.
        /// </summary>
        ExcludeEmpty = 0,

        AllZeroes = 1 << 0,
        AllNull = 1 << 1,
        AllDefaultConstructor = 1 << 2,

        /// <summary>
        /// Composite values add their own bit to the bits of simpler criteria. AllSameNumerical and
        /// AllSameEnum include AllZeroes, and AllSameStructs includes AllNull and
        /// AllDefaultConstructor.
        /// </summary>
        AllSameNumerical = (1 << 3) + (1 << 0),
        AllSameEnum = (1 << 4) + (1 << 0),
        AllSameStructs = (1 << 5) + (1 << 2) + (1 << 1),
        AllSame = AllSameNumerical | AllSameEnum | AllSameStructs | AllDefaultConstructor,

        AllStructs = (1 << 6) + (1 << 2),

        ExcludeShorterThan8 = 1 << 7,
        ExcludeShorterThan16 = (1 << 8) + (1 << 7),
        ExcludeShorterThan32 = (1 << 9) + ExcludeShorterThan16,

        SparserThanFivePercent = (1 << 10),
        SparserThanTwentyPercent = (1 << 11) + (1 << 10),

        Multidimensional = 1 << 12

    }

}
