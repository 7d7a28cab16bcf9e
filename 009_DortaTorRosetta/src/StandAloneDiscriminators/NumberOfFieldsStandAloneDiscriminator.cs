/*
 * Decides whether a value is stand-alone by counting the value itself plus, recursively, every
 * array element and public instance field beneath it, then comparing that count with a fixed
 * threshold. Whether something is an array or a struct is decided by the grafeas, and anything
 * else, including null, counts as one node.
 */
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;
using System;
using System.Linq;

namespace DortaTor.Rosetta.StandAloneDiscriminators
{
    public class NumberOfFieldsStandAloneDiscriminator : IStandAloneDiscriminator
    {
        /// <summary>
        /// Number of fields an object can have before it is declared
        /// stand-alone.
        /// </summary>
        private int threshold { get; }

        public NumberOfFieldsStandAloneDiscriminator(int standAloneThreshold)
        {
            threshold = standAloneThreshold;
        }

        private int countFieldsRecursive(GrafeasBase grafeas, Type type, object obj)
        {
            if (obj == null) return 1;

            if (grafeas.IsArray(type, obj))
            {
                var array = obj as Array;
                if (array != null)
                {
                    grafeas.GetArrayShape(array, type.GetElementType());
                    // The element type comes from the runtime array type, so an array of three
                    // scalars counts 1 + 3 = 4.
                    return 1 + array.AllElements().Select(e => countFieldsRecursive(grafeas, array.GetType().GetElementType(), e)).Sum();
                }
            }
            if (grafeas.IsStruct(type, obj))
            {
                // Fields are read from the runtime type of the object, not from the declared type.
                return 1 + obj.GetType().GetMutableFields().Select(fieldInfo => countFieldsRecursive(grafeas, fieldInfo.FieldType, fieldInfo.GetValue(obj))).Sum();
            }
            return 1;
        }

        public bool IsStandAlone(GrafeasBase grafeas, System.Type type, object obj)
        {
            // The comparison is strictly greater: with a threshold of 4, a count of 4 is not
            // stand-alone.
            return countFieldsRecursive(grafeas, type, obj) > threshold;
        }
    }
}
