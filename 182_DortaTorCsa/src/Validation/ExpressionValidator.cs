using System;
using System.Collections.Generic;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Numerics.Evaluator;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validator that validates an expression.
    /// </summary>
    public class ExpressionValidator : IValidator<string>
    {
        private readonly IExpressionEvaluator evaluator;
        private readonly IValidator<RationalNumber> resultValidator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionValidator"/> class.
        /// </summary>
        public ExpressionValidator(ExpressionEvaluator evaluator)
            : this(evaluator, new EmptyValidator<RationalNumber>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionValidator"/> class.
        /// </summary>
        public ExpressionValidator(IExpressionEvaluator evaluator, IValidator<RationalNumber> resultValidator)
        {
            // Both dependencies are checked before assignment, so a constructed instance never
            // holds a null evaluator or result validator.
            evaluator.AssertNotNull("evaluator");
            resultValidator.AssertNotNull("resultValidator");

            this.evaluator = evaluator;
            this.resultValidator = resultValidator;
        }

        /// <summary>
        /// Occurs when an expression is successfully evaluated.
        /// </summary>
        public event EventHandler<EventArgs<RationalNumber>> ExpressionEvaluated;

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
                // Expressions evaluate to a rational number, so the widgets offered are those that
                // support decimal rather than string input.
                return ValidatorWidgets.SupportingWidgets(typeof(decimal));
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
        public ValidationResult Validate(string data)
        {
            ValidationResult result;
            try
            {
                // Evaluation runs first, so a malformed expression never reaches the result
                // validator; FormatException, DivideByZeroException and OverflowException thrown
                // here become error results, while any other exception propagates to the caller.
                var evaluated = evaluator.Evaluate(data);
                result = resultValidator.Validate(evaluated);
                if (!result.IsError)
                {
                    // The event fires only when the result validator reports no error, so
                    // listeners see values that passed validation; warnings still raise it.
                    new EventArgs<RationalNumber>(evaluated).Raise(this, ref ExpressionEvaluated);
                }
            }
            catch (FormatException x)
            {
                // A syntax problem maps to ValueInvalid, while arithmetic failures below map to
                // ConversionError, so callers can tell bad input from a value that cannot be
                // computed.
                result = new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, x.Message);
            }
            catch (DivideByZeroException x)
            {
                result = new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, x.Message);
            }
            catch (OverflowException x)
            {
                result = new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, x.Message);
            }

            return result;
        }
    }
}
