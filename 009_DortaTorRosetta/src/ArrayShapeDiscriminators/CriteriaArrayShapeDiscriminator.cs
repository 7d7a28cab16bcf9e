/*
 * Classifies an array as Vertical or Horizontal from a bitmask of criteria and, for vertical
 * arrays, picks the one element value that stands for the whole array. GetArrayShape runs a fixed
 * sequence of checks and returns at the first one that decides. It checks rank, emptiness and
 * length first, then per-element tests for zero, null, default-constructed or most common values.
 * An element test passes when every element matches or, with a Sparser flag, when the matching
 * share clears the threshold in CheckSatisfied. DefaultElementForVerticalArray reruns
 * GetArrayShape, requires it to say Vertical, and reuses MostCommon to choose the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.CodeGeneration;
using DortaTor.CodeGeneration.Types;

namespace DortaTor.Rosetta.ArrayShapeDiscriminators
{
    public class CriteriaArrayShapeDiscriminator : IArrayShapeDiscriminator
    {

        /// <summary>
        /// Bitmask of criteria. Several named flags also carry the bits of simpler ones; for
        /// example, ExcludeShorterThan32 includes the ExcludeShorterThan16 and ExcludeShorterThan8
        /// bits. So HasFlag on a component is true whenever the composite was set.
        /// </summary>
        private readonly VerticalArrayShapeCriteria _criteria;

        public CriteriaArrayShapeDiscriminator(VerticalArrayShapeCriteria criteria)
        {
            _criteria = criteria;
        }

        public ArrayShapes GetArrayShape(Array arr, Type elementType)
        {
            // A multi-dimensional array is Vertical here only when the Multidimensional flag is
            // set. Otherwise it falls through to the same tests as a one-dimensional array, using
            // its total element count.
            if ((1 < arr.Rank) && (_criteria.HasFlag(VerticalArrayShapeCriteria.Multidimensional)))
            {
                return ArrayShapes.Vertical;
            }

            var length = arr.Length;

            // An empty array is always Vertical, whatever the flags. This early return also keeps
            // MostCommon from being called on an empty sequence further down.
            if (length == 0)
            {
                return ArrayShapes.Vertical;
            }

            // The longer cut-off flags include the bits of the shorter ones. So with
            // ExcludeShorterThan16, a 5-element array already fails the first test, and any array
            // shorter than 16 is Horizontal.
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.ExcludeShorterThan8) && (length < 8))
            {
                return ArrayShapes.Horizontal;
            }

            if (_criteria.HasFlag(VerticalArrayShapeCriteria.ExcludeShorterThan16) && (length < 16))
            {
                return ArrayShapes.Horizontal;
            }

            if (_criteria.HasFlag(VerticalArrayShapeCriteria.ExcludeShorterThan32) && (length < 32))
            {
                return ArrayShapes.Horizontal;
            }

            // For reference element types, this flag decides Vertical without looking at any
            // element.
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllStructs) && elementType.IsClass)
            {
                return ArrayShapes.Vertical;
            }

            // This element sequence is iterated again by each test below and by MostCommon.
            var all = arr.AllElements();
            int satisfactionCount = 0;

            if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllZeroes))
            {
                if (elementType.IsPrimitive || elementType.IsEnum)
                {
                    // Counts the elements equal to zero. A char is compared through its implicit
                    // conversion to double, because Convert.ChangeType from char to double throws
                    // InvalidCastException. Other primitives and enums are converted to double
                    // first.
                    satisfactionCount = all.Count(e => 0d == (e is char ? (char)e : (double)Convert.ChangeType(e, typeof(double))));
                    if (CheckSatisfied(satisfactionCount, length))
                    {
                        return ArrayShapes.Vertical;
                    }
                }
            }
            
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllNull) && elementType.IsClass)
            {
                satisfactionCount = all.Count(e => null == e);
                if (CheckSatisfied(satisfactionCount, length))
                {
                    return ArrayShapes.Vertical;
                }
            }

            if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllDefaultConstructor) && elementType.IsClass)
            {
                // Counts the elements the IsDefaultConstructor extension accepts for elementType,
                // then judges the count with CheckSatisfied.
                satisfactionCount = all.Count(e => e.IsDefaultConstructor(elementType));
                if (CheckSatisfied(satisfactionCount, length))
                {
                    return ArrayShapes.Vertical;
                }
            }

            // The most frequent element, which may be null; it is reused by the equality count
            // below.
            var mostCommon = MostCommon(all);

            // Any applicable same-value flag enables this test. AllSame itself needs all of its
            // component bits. AllSameNumerical excludes enums, and AllSameStructs applies only to
            // reference element types.
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSame)
                || (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSameNumerical) && elementType.IsNumericType() && !elementType.IsEnum)
                || (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSameEnum) && elementType.IsEnum)
                || (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSameStructs) && elementType.IsClass))
            { 

                // A null most common value is skipped, since mostCommon.Equals cannot be called on
                // null. Arrays dominated by null are left to the earlier tests.
                if (mostCommon != null)
                {
                    satisfactionCount = all.Count(e => mostCommon.Equals(e));
                    if (CheckSatisfied(satisfactionCount, length))
                    {
                        return ArrayShapes.Vertical;
                    }
                }

            }

            return ArrayShapes.Horizontal;
        }

        /// <summary>
        /// Groups elements by their default equality and returns the key of the largest group; for
        /// example, [3, 3, 7] yields 3. A null element forms its own group and can be returned.
        /// Throws on an empty sequence, because First has nothing to return. Which of two equally
        /// large groups wins is not fixed by the code.
        /// </summary>
        protected object MostCommon(IEnumerable<object> elements)
        {
            var groups = elements.GroupBy(e => e).ToList();
            groups.Sort((g1, g2) => g2.Count() - g1.Count());
            return groups.First().Key;
        }

        /// <summary>
        /// Returns the value a vertical array is represented by. Call it only for arrays this
        /// instance classifies as Vertical; otherwise it throws ArgumentException.
        /// </summary>
        public object DefaultElementForVerticalArray(Array arr, Type elementType)
        {
            if (arr.Length == 0)
            {
                // Empty arrays count as Vertical, so they are answered here: null for reference
                // types, otherwise a boxed int 0 whatever the element type.
                return elementType.IsClass ? null : 0;
            }

            if (ArrayShapes.Vertical != GetArrayShape(arr, elementType))
            {
                throw new ArgumentException("Somehow, a horizonal array was passed to DefaultElementForVerticalArray.");
            }

            var all = arr.AllElements();
            var mostCommon = MostCommon(all);

            // When null is the most frequent element, null is the representative value.
            if (mostCommon == null)
            {
                return null;
            }
            var matchedCount = all.Where(e => mostCommon.Equals(e)).Count();
            CheckSatisfied(matchedCount, arr.Length);
            // For reference types, the most common element is returned only if it passes
            // IsDefaultConstructor under the AllDefaultConstructor flag, or if all AllSame bits
            // are set; otherwise the result is null.
            if (elementType.IsClass)
            {
                if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllDefaultConstructor) && mostCommon != null && mostCommon.IsDefaultConstructor(elementType))
                {
                    return mostCommon;
                }
                else if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSame))
                {
                    return mostCommon;
                }
                return null;
            }
            // For value types with an applicable same-value flag, the most common element is the
            // representative. Otherwise a zero value of the element type is built below; for
            // example, an int array accepted by AllZeroes alone yields Convert.ChangeType(0,
            // typeof(int)), a boxed 0.
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSame)
                || (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSameNumerical) && elementType.IsNumericType() && !elementType.IsEnum)
                || (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSameEnum) && elementType.IsEnum)
                || (_criteria.HasFlag(VerticalArrayShapeCriteria.AllSameStructs) && elementType.IsClass))
            {
                return mostCommon;
            }
            else if (elementType.IsEnum)
            {
                // Gives the enum value whose underlying value is 0, parsed from the numeric
                // string.
                return Enum.Parse(elementType, "0");
            }
            else if (elementType.IsValueType && !typeof(IConvertible).IsAssignableFrom(elementType))
            {
                return Activator.CreateInstance(elementType);
            }
            return Convert.ChangeType(0, elementType);
        }

        /// <summary>
        /// True when every element matched, or when the matched share strictly exceeds 0.95
        /// (SparserThanFivePercent) or 0.80 (SparserThanTwentyPercent, which also carries the
        /// five-percent bit). For example, 19 of 20 gives 0.95, which fails the first threshold but
        /// passes the second; 20 of 21 gives about 0.952 and passes both. absoluteLength is not
        /// zero here, since both callers return early on empty arrays.
        /// </summary>
        protected bool CheckSatisfied(int satisfactionCount, int absoluteLength)
        {
            if (satisfactionCount == absoluteLength)
            {
                return true;
            }
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.SparserThanFivePercent) && (1.0 * satisfactionCount / absoluteLength > 0.95))
            {
                return true;
            }
            if (_criteria.HasFlag(VerticalArrayShapeCriteria.SparserThanTwentyPercent) && (1.0 * satisfactionCount / absoluteLength > 0.80))
            {
                return true;
            }
            return false;
        }

    }

}
