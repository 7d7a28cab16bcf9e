/*
 * Checks operator precedence and whole-name variable lookup in the expression evaluator; variables
 * and methods are added to its collections before Evaluate reads a string and returns a double.
 */
using System;
using DortaTor.Vector.Scripting.Expression;
using Xunit;

namespace DortaTor.Vector.Scripting.Tests
{
    public class ExpressionEvaluatorTests
    {
        [Fact]
        public void ASignBeforeAProductOrPowerStaysAnOperatorAndVariablesMatchWholeNames()
        {
            var evaluator = new ExpressionEvaluator();
            evaluator.Variables.Add("x", 5);
            evaluator.Methods.Add("max", new Func<double, double, double>(Math.Max));

            Assert.Equal(14, evaluator.Evaluate("2+3*4"), 9);
            // The expected -7 is 2 - 9: 3^2 is taken first and the minus stays a subtraction.
            Assert.Equal(-7, evaluator.Evaluate("2-3^2"), 9);
            Assert.Equal(5, evaluator.Evaluate("max(x, 2)"), 9);
        }
    }
}
