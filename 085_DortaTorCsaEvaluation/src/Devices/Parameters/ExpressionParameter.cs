/*
 * Holds a parameter whose value is an expression string and keeps the number that expression last
 * evaluated to. The validator evaluates the text with the evaluator shared by all instances and
 * raises ExpressionEvaluated, and the handler stores that result as CalculatedResult.
 */
using System;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Numerics.Evaluator;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public class ExpressionParameter : VirtualParameter<string>
    {
        private static readonly IExpressionEvaluator Calculator = new ExpressionEvaluator();
        private readonly ExpressionValidator validator;

        public ExpressionParameter(string name, string uniqueId, string defaultExpression)
            : this(name, uniqueId, defaultExpression, new EmptyValidator<RationalNumber>())
        {
        }

        /// <summary>
        /// Stays zero until the validator raises its first evaluation event.
        /// </summary>
        private RationalNumber calculatedResult = new RationalNumber(0m);

        public ExpressionParameter(string name, string uniqueId, string defaultExpression,
            IValidator<RationalNumber> resultValidator)
            : base(name, uniqueId, defaultExpression, new ExpressionValidator(Calculator, resultValidator))
        {

            resultValidator.AssertNotNull(nameof(resultValidator));

            validator = new ExpressionValidator(Calculator, resultValidator);
            // Subscribing before validating the default expression lets CalculatedResult pick up
            // that first result.
            validator.ExpressionEvaluated += ValidatorOnExpressionEvaluated;
            validator.Validate(defaultExpression);
        }

        /// <summary>
        /// Returns the validator held in the field, the one wired to the result handler, rather
        /// than the one handed to the base constructor.
        /// </summary>
        public override IValidator<string> Validator => validator;
        public RationalNumber CalculatedResult => calculatedResult;

        protected override void Dispose(bool disposing)
        {
            // Detaches the handler so the validator no longer writes into this instance.
            validator.ExpressionEvaluated -= ValidatorOnExpressionEvaluated;
        }

        private void ValidatorOnExpressionEvaluated(object sender, EventArgs<RationalNumber> args)
        {
            calculatedResult = args.Data;
        }
    }
}
