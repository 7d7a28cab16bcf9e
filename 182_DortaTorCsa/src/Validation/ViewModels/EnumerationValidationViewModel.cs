using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.Classes;

namespace DortaTor.Csa.Validation.ViewModels
{
    /// <summary>
    /// Represents a validator specific to enumeration types.
    /// </summary>
    public class EnumerationValidationViewModel<TData> : ValidationViewModel
    {
        private readonly EnumerationValidator<TData> validator;
        private Func<EnumerationElement<TData>, Boolean> valueChoicesFilter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationViewModel"/> class
        /// with the given enumeration validator.
        /// </summary>
        /// <param name="validator">The validator.</param>
        public EnumerationValidationViewModel(EnumerationValidator<TData> validator)
            : base(validator)
        {
            this.validator = validator;
            // The view model subscribes to the validator's event, so the validator keeps it alive
            // until Dispose unhooks this handler.
            this.validator.ElementsChanged += this.ValidatorOnElementsChanged;
        }

        /// <inheritdoc />
        public override IEnumerable ValueChoices
        {
            get
            {
                var filter = this.ValueChoicesFilter;
                if (filter != null)
                {
                    // The predicate uses the filter captured here, so a filter swapped later
                    // does not affect a query already returned.
                    return this.validator.Elements.Where(e => filter(e));
                }
                else
                {
                    return validator.Elements;
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter for choices of enumerated value.  Set to null in order to show all values.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "The filter is applied to enumeration elements")]
        public Func<EnumerationElement<TData>, Boolean> ValueChoicesFilter
        {
            get
            {
                return this.valueChoicesFilter;
            }

            set
            {
                this.valueChoicesFilter = value;
                // Bound views get a change notice for ValueChoices rather than for the filter, so
                // a new filter shows up straight away.
                this.OnPropertyChanged(nameof(this.ValueChoices));
            }
        }

        /// <inheritdoc />
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // The handler is removed only on an explicit dispose; the finalizer path never
                // touches the validator.
                this.validator.ElementsChanged -= this.ValidatorOnElementsChanged;
            }

            base.Dispose(disposing);
        }

        private void ValidatorOnElementsChanged(Object sender, EventArgs eventArgs)
        {
            // When the validator's elements change, the list that depends on them is re-raised,
            // whether or not a filter is set.
            OnPropertyChanged(nameof(this.ValueChoices));
        }
    }
}
