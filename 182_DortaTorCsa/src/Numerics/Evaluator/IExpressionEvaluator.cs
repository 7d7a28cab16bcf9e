/*
 * Evaluates expression strings to a RationalNumber, and each SetVariable overload returns the
 * evaluator, so variable assignments can be chained before Evaluate.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Numerics.Evaluator
{
    public interface IExpressionEvaluator
    {
        IEnumerable<string> GetSupportedOperators();
        RationalNumber Evaluate(string expression);
        IExpressionEvaluator SetVariable(string label, double value);
        IExpressionEvaluator SetVariable(string label, string value);
    }
}
