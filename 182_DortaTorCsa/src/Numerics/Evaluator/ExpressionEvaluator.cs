namespace DortaTor.Csa.Numerics.Evaluator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Evaluates infix expressions. Based on Shunting-yard algorithm.
    /// This specific implementation can handle +, -, *, /, ^ operators, parenthesis, and decimal serialized numbers.
    /// </summary>
    public class ExpressionEvaluator : IExpressionEvaluator
    {
        #region Fields

        /// <summary>
        /// A mapping of custom Operation instances to their string representation.
        /// </summary>
        private static readonly Dictionary<string, Operation> Operations = new Dictionary<string, Operation>();

        /// <summary>
        /// A mapping of custom variables to their current value.
        /// </summary>
        private readonly Dictionary<string, double> variables = new Dictionary<string, double>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// A mapping of custom variables to their expression representations.
        /// </summary>
        private readonly Dictionary<string, string> expressionVariables = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        #endregion

        #region Static Constructor

        static ExpressionEvaluator()
        {
            Operations.Add(Operation.Add.Token, Operation.Add);
            Operations.Add(Operation.Subtract.Token, Operation.Subtract);
            Operations.Add(Operation.Multiply.Token, Operation.Multiply);
            Operations.Add(Operation.Divide.Token, Operation.Divide);
            Operations.Add(Operation.Power.Token, Operation.Power);
        }

        #endregion

        /// <summary>
        /// Gets a list of all supported operators in the evaluator
        /// </summary>
        public IEnumerable<string> GetSupportedOperators()
        {
            return Operations.Keys;
        }

        /// <summary>
        /// Calculates the value of an expression in infix notation. +, -, *, /, and ^ operators supported.
        /// </summary>
        /// <param name="expression">Expression in infix notation. Variables are supported and must be preset using the SetVariable method.</param>
        public RationalNumber Evaluate(string expression)
        {
            Dictionary<string, double> expressionVariableValues = null;
            ValidationExtensions.AssertNotNullOrEmpty(expression, nameof(expression));

            // Expression variables are evaluated on a separate evaluator that holds only the
            // numeric variables, so one expression variable cannot refer to another.
            if (this.expressionVariables.Any())
            {
                expressionVariableValues = new Dictionary<string, double>();
                var evaluator = new ExpressionEvaluator();
                this.variables.ForEach(variable => evaluator.SetVariable(variable.Key, variable.Value));
                foreach (var expressionVariable in this.expressionVariables)
                {
                    var value = evaluator.Evaluate(expressionVariable.Value);
                    // The fraction is turned into a double, so precision beyond a double is lost.
                    expressionVariableValues[expressionVariable.Key] = value.Numerator / (double)value.Denominator;
                }
            }

            // fix Engineering Prefix
            var withPrefix = PrefixesInformation.EngineeringPrefixes.FirstOrDefault(p => expression.EndsWith(" " + p.SiPrefix));
            if (withPrefix != null)
            {
                // Removes the prefix along with its leading space; for example, "5 k" becomes "5".
                expression = expression.Length <= withPrefix.SiPrefix.Length - 1
                    ? string.Empty
                    : expression.Substring(0, expression.Length - withPrefix.SiPrefix.Length - 1);
            }

            var stack = new Stack<RationalNumber>();
            foreach (var parsed in this.Parse(expression, expressionVariableValues))
            {
                if (parsed is string tokenString && Operations.TryGetValue(tokenString, out Operation op))
                {
                    // Too few operands on the stack means a binary operator has nothing to
                    // combine, so the input is malformed.
                    if (stack.Count < op.NumberOfParameters)
                    {
                        throw new FormatException("Invalid number of arguments");
                    }

                    // The operands are popped in reverse order and then flipped back, so 8 2 /
                    // gives 8 / 2 and not 2 / 8.
                    var arguments = Enumerable.Range(1, op.NumberOfParameters).Select(i => stack.Pop()).Reverse().ToArray();
                    stack.Push(op.Calculation(arguments));
                }
                else
                {
                    stack.Push((RationalNumber)parsed);
                }
            }

            // More than one value left means operands with no operator between them, as in "2 3".
            if (stack.Count > 1)
            {
                throw new FormatException("Missing operator");
            }

            // An expression that parses to no tokens evaluates to 0.
            var result = stack.Any() ? stack.Pop() : new RationalNumber(0M);

            // fix Engineering Prefix
            if (withPrefix != null)
            {
                // The decimal cast throws OverflowException for exponents outside the decimal
                // range.
                result = result.MultiplyBy(new RationalNumber((decimal)Math.Pow(10, withPrefix.Exponent)));
            }

            return result;
        }

        /// <summary>
        /// Sets a custom variable for the expression evaluator to use in the input expression.
        /// </summary>
        /// <param name="label">Name of variable as it appears in an expression.</param>
        /// <param name="value">Value of the variable.</param>
        public IExpressionEvaluator SetVariable(string label, double value)
        {
            ValidationExtensions.AssertNotNullOrEmpty(label, nameof(label));
            this.variables[label] = value;
            return this;
        }

        /// <summary>
        /// Sets a custom variable for the expression evaluator to use in the input expression.
        /// </summary>
        /// <param name="label">Name of variable as it appears in an expression.</param>
        /// <param name="value">Value of the variable.</param>
        public IExpressionEvaluator SetVariable(string label, string value)
        {
            ValidationExtensions.AssertNotNullOrEmpty(label, nameof(label));
            this.expressionVariables[label] = value;
            return this;
        }

        private static int OperatorPriority(string token)
        {
            if (!Operations.TryGetValue(token, out Operation op))
            {
                return 0;
            }

            return op.RelativePriority;
        }

        private IEnumerable<object> Parse(string expression, Dictionary<string, double> evaluatedExpressions)
        {
            string scrubbed = expression.Replace(" ", string.Empty);

            if (scrubbed.StartsWith("+") || scrubbed.StartsWith("-"))
            {
                // A leading sign gets a 0 put in front so it can work as a binary operator; a sign
                // anywhere else, as in "2*-3", is not handled this way.
                scrubbed = scrubbed.Insert(0, "0");
            }

            foreach (var withPrefix in PrefixesInformation.EngineeringPrefixes
                .Where(p => !string.IsNullOrEmpty(p.SiPrefix) && System.Text.RegularExpressions.Regex.IsMatch(scrubbed, "\\d" + p.SiPrefix)).ToArray())
            {
                // A prefix that comes right after a number is rewritten as a power of ten in parentheses, so
                // "4k" becomes "(4*1000)" and "4m" "(4*0.001)" (a plain decimal, with no sign to split on): the
                // number stays one term, also after a division or a power.
                scrubbed = Regex.Replace(scrubbed, "(\\d*\\.?\\d+)" + withPrefix.SiPrefix, $"(${{1}}*{(decimal)Math.Pow(10, withPrefix.Exponent)})");
            }

            // Putting spaces around operators and parentheses lets Split break them into tokens.
            // The "1000" or "0.001" form above contains no operator, so it stays one token.
            Operations.Keys.Append("(", ")").ForEach(x => scrubbed = scrubbed.Replace(x, " " + x + " "));

            Stack<string> stack = new Stack<string>();

            foreach (string part in scrubbed.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)))
            {
                // Variable names are looked up before numbers, so a variable can hide a numeric
                // literal; names match without regard to case.
                if (this.variables.TryGetValue(part, out double val) || evaluatedExpressions?.TryGetValue(part, out val) == true)
                {
                    yield return new RationalNumber((decimal)val);
                }
                else if (RationalNumber.TryParse(part, out RationalNumber decVal))
                {
                    yield return decVal;
                }
                else if (part == "(")
                {
                    stack.Push(part);
                }
                else if (part == ")")
                {
                    while (stack.Any() && stack.Peek() != "(")
                    {
                        yield return stack.Pop();
                    }

                    if (!stack.Any())
                    {
                        throw new FormatException("Mismatched parenthesis");
                    }

                    stack.Pop();
                }
                else if (Operations.Keys.Contains(part))
                {
                    // Operators of equal priority pop first, which makes every operator, ^
                    // included, left-associative.
                    while (stack.Any() && stack.Peek() != "(" && OperatorPriority(part) <= OperatorPriority(stack.Peek()))
                    {
                        yield return stack.Pop();
                    }

                    stack.Push(part);
                }
                else
                {
                    throw new FormatException("Invalid input \"" + part + "\"");
                }
            }

            // Any "(" left on the stack means a parenthesis was never closed.
            if (stack.Any(s => s == "(" || s == ")"))
            {
                throw new FormatException("Mismatched parenthesis");
            }

            while (stack.Any())
            {
                yield return stack.Pop();
            }
        }
    }
}
