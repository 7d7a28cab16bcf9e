using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Validation
{
    /// <inheritdoc cref="Validation.EnumerationValidator{TData}" />
    /// <summary>
    /// This evaluator is returned as EnumerationValidator when only the elements list is known and the enum type is unknown (virtual)
    /// </summary>
    /// <typeparam name="TData">Comparable enumeration type</typeparam>
    public class VirtualEnumerationValidator<TData> : EnumerationValidator<TData> where TData : IComparable<TData>
    {
        #region Public Access
        /// <inheritdoc />
        /// <summary>
        /// Creates the evaluator from the given enumeration elements
        /// </summary>
        /// <param name="elements">The enumeration elements, when displayed in a dropdown list they are ordered by this collection index</param>
        public VirtualEnumerationValidator(IEnumerable<EnumerationElement<TData>> elements)
        {
            // ToList enumerates the source once. Elements are added in source order, which becomes
            // the dropdown order.
            ExceptionHelpers.AssertParameterNotNull(elements, nameof(elements));
            elements.ToList().ForEach(AddElement);
        }

        /// <summary>
        /// Creates the evaluator from the enumeration elements given one by one, in dropdown order.
        /// </summary>
        public VirtualEnumerationValidator(params EnumerationElement<TData>[] elements)
            : this((IEnumerable<EnumerationElement<TData>>)elements)
        {
        }

        /// <inheritdoc />
        /// <summary>
        ///  Creates the evaluator from the given values. Each value's text is used as the element name
        /// </summary>
        /// <param name="elements"></param>
        public VirtualEnumerationValidator(IEnumerable<TData> elements)
        {
            ExceptionHelpers.AssertParameterNotNull(elements, nameof(elements));
            // Each value's ToString() becomes its name, so a null value would throw here. Two
            // values with equal text are checked only by the base AddElement.
            elements.ToList().ForEach(e => AddElement(new EnumerationElement<TData>(e.ToString(), e)));
        }

        /// <summary>
        /// Adds an element to the elements collection
        /// </summary>
        /// <param name="displayName">The name of the element being added</param>
        /// <param name="value">The value of the element being added</param>
        public void AddElement(string displayName, TData value)
        {
            // Pre-Conditions
            displayName.AssertNotNullOrEmpty(nameof(displayName));

            // The first enumeration whose name is equal to the given 'displayName' parameter
            if (Elements.Any(e => e.DisplayName.EqualsOrdinal(displayName)))
            {
                // Names compare ordinally, so "On" and "on" count as distinct names.
                throw new ArgumentException("The enum element must have a unique name", nameof(displayName));
            }

            // The first enumeration whose value is equal to the given 'value' parameter
            if (Elements.Any(e => e.Value.Equals(value)))
            {
                // Uniqueness of values uses Equals, not CompareTo.
                throw new ArgumentException("The enum element must have a unique value", nameof(value));
            }

            // Only reached after both the name and the value have been found unused.
            AddElement(new EnumerationElement<TData>(displayName, value));
        }

        /// <summary>
        ///     Deletes the element from the enumerations collection
        /// </summary>
        /// <param name="displayName">The name of the element</param>
        public void RemoveElement(string displayName)
        {
            // Pre-Conditions
            displayName.AssertNotNullOrEmpty(nameof(displayName));

            // The lookup is an exact ordinal match on the name, and only the first match is taken.
            var foundEnumerationElement =
                Elements.FirstOrDefault(e => e.DisplayName.EqualsOrdinal(displayName));

            // Consistency Check
            if (foundEnumerationElement != null)
            {
                // An unknown name is silently ignored rather than raising an error.
                RemoveElement(foundEnumerationElement);
            }
        }
        #endregion Public Access
    }
}
