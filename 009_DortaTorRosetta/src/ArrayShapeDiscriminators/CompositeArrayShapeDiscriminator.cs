/*
 * Combines several array shape discriminators. An array counts as vertical as soon as any member
 * discriminator calls it vertical, and as horizontal otherwise. The default element for a vertical
 * array is gathered only from the members that report vertical, and those answers must come down
 * to a single value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta.ArrayShapeDiscriminators {
    public class CompositeArrayShapeDiscriminator : IArrayShapeDiscriminator {
        private readonly IArrayShapeDiscriminator[] _discriminators;

        public CompositeArrayShapeDiscriminator(params IArrayShapeDiscriminator[] arrayShapeDiscriminators) {
            _discriminators = arrayShapeDiscriminators;
        }

        public CompositeArrayShapeDiscriminator(IEnumerable<IArrayShapeDiscriminator> arrayShapeDiscriminators) : this(arrayShapeDiscriminators.ToArray()) { }

        public object DefaultElementForVerticalArray(Array arr, Type elementType) {
            // Duplicate answers collapse through object equality. For example, two members that
            // both return a boxed 0 yield one candidate, while answers of null and 5 yield two.
            // When no member reports vertical, the set is empty and the method ends up throwing.
            var candidateElements = new HashSet<object>(_discriminators.Where(d => d.GetArrayShape(arr, elementType) == ArrayShapes.Vertical).Select(d => d.DefaultElementForVerticalArray(arr, elementType))).AsEnumerable();

            if (candidateElements.Count() == 1) {
                return candidateElements.First();
            }

            //There may have been candidates which were null - ignore those
            candidateElements = candidateElements.Where(x => x != null);
            // After nulls are dropped, {null, 5} becomes {5} and is returned. Zero candidates, or
            // two or more different non-null candidates, fall through to the exception.
            if (candidateElements.Count() == 1)
                return candidateElements.First();

            //Otherwise the default element is ambiguous
            throw new NotImplementedException();
        }

        public ArrayShapes GetArrayShape(Array arr, Type elementType) {
            foreach (var d in _discriminators) {
                // The first member reporting vertical decides the answer, and the remaining
                // members are not asked.
                if (d.GetArrayShape(arr, elementType) == ArrayShapes.Vertical)
                    return ArrayShapes.Vertical;
            }

            return ArrayShapes.Horizontal;
        }
    }
}
