using System;
using System.Collections.Generic;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validator that encapsulates a validation action.
    /// </summary>
    /// <typeparam name="TData">
    /// The data type of the validator.
    /// </typeparam>
    public class ActionValidator<TData> : IValidator<TData>
    {
        /// <summary>
        /// All validation logic lives in this delegate, so this class adds only the type, widget
        /// and view model plumbing around it.
        /// </summary>
        private readonly Func<TData, ValidationResult> validationFunction;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionValidator&lt;TData&gt;"/> class.
        /// </summary>
        public ActionValidator(Func<TData, ValidationResult> validationFunction)
        {
            // Rejecting a null delegate here keeps Validate from failing later with a less
            // descriptive exception.
            validationFunction.AssertNotNull("validationFunction");
            this.validationFunction = validationFunction;
        }

        /// <summary>
        /// Meta-type of validator.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ValidatorType Type
        {
            get
            {
                return ValidatorType.Function;
            }
        }

        /// <summary>
        /// Gets the widgets that are compatible with this validator.
        /// </summary>
        /// <value>
        /// The compatible widgets.
        /// </value>
        public virtual IEnumerable<Widgets> CompatibleWidgets
        {
            get
            {
                // Widgets are chosen from TData alone, since the delegate gives no hint about the
                // kind of input it expects.
                return ValidatorWidgets.SupportingWidgets(typeof(TData));
            }
        }

        /// <summary>
        /// Creates the <see cref="ValidationViewModel"/> for this validator.
        /// </summary>
        /// <returns>
        /// The <see cref="ValidationViewModel"/> instance that was created.
        /// </returns>
        public ViewModels.ValidationViewModel CreateValidationViewModel()
        {
            return new ViewModels.ValidationViewModel(this);
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="data">
        /// The data to validate.
        /// </param>
        /// <returns>
        /// The result of the validation.
        /// </returns>
        public ValidationResult Validate(TData data)
        {
            // The delegate's result is returned unchanged; any exception it throws reaches the
            // caller.
            return validationFunction.Invoke(data);
        }
    }
}
