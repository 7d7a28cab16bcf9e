using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation.ViewModels;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validates that a value is one of a list of named elements.
    /// </summary>
    /// <typeparam name="TData">The type of the element values.</typeparam>
    public class EnumerationValidator<TData> : IValidator<TData>, IEnumValidator
    {
        private readonly List<EnumerationElement<TData>> elements = new List<EnumerationElement<TData>>();

        /// <summary>
        /// Occurs when the list of elements changes.
        /// </summary>
        public event EventHandler ElementsChanged;

        public ValidatorType Type => ValidatorType.Enumeration;

        public IEnumerable<Widgets> CompatibleWidgets => ValidatorWidgets.EnumerationWidgets;

        /// <summary>
        /// Gets the elements in the order they were added.
        /// </summary>
        public IEnumerable<EnumerationElement<TData>> Elements => this.elements.AsReadOnly();

        IEnumerable<KeyValuePair<string, object>> IEnumValidator.Elements =>
            this.elements.Select(e => new KeyValuePair<string, object>(e.DisplayName, e.Value));

        /// <summary>
        /// Gets the first element with the given value, or null if there is none.
        /// </summary>
        public EnumerationElement<TData> this[TData value] =>
            this.elements.FirstOrDefault(e => EqualityComparer<TData>.Default.Equals(e.Value, value));

        public ValidationViewModel CreateValidationViewModel()
        {
            return new EnumerationValidationViewModel<TData>(this);
        }

        public virtual ValidationResult Validate(TData data)
        {
            if (this[data] != null)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"Value {data} is not one of the allowed values");
        }

        protected void AddElement(EnumerationElement<TData> element)
        {
            element.AssertNotNull(nameof(element));
            if (this.elements.Any(e => e.DisplayName.EqualsOrdinal(element.DisplayName)))
            {
                throw new ArgumentException("The enum element must have a unique name", nameof(element));
            }

            this.elements.Add(element);
            this.OnElementsChanged();
        }

        protected void RemoveElement(EnumerationElement<TData> element)
        {
            if (this.elements.Remove(element))
            {
                this.OnElementsChanged();
            }
        }

        protected void SetElements(IEnumerable<EnumerationElement<TData>> newElements)
        {
            this.elements.Clear();
            this.elements.AddRange(newElements);
            this.OnElementsChanged();
        }

        private void OnElementsChanged()
        {
            this.ElementsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
