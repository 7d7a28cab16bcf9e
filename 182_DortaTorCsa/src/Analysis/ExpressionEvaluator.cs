/*
 * Evaluates an expression held as text by rewriting it with regular expressions until only one
 * number is left. Variables are substituted once, up front, with their values as text. Each later
 * pass strips parentheses around a lone number, simplifies doubled signs, and then collapses ^,
 * then * and /, then + and -, and finally calls to registered methods, each time replacing a match
 * with its computed result as text. A pass that changes nothing ends evaluation with an
 * Exception<ExpressionExceptionArgs>, and the second lambda passed to ThrowOnError builds that
 * same exception type from a caught exception's message. Number text is both written and parsed
 * with the current culture, whose decimal separator is built into the patterns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Analysis
{
    /// <summary>
    /// Evaluates algebraic expressions containing variables and methods, e.g.
    ///             Evaluate("( coeff1 + coeff2 - (coeff3-1.23)^4 ) * coeff1 + coeff4") with
    ///             coeff1=1E22
    ///             coeff2=5,123
    ///             coeff3=10
    ///             coeff4=-1,234E-10 will
    ///             calculate the result
    /// </summary>
    public sealed class ExpressionEvaluator
    {
        private static Regex reVar;
        private static Regex reAddSub;
        private static Regex reMulDiv;
        private static Regex rePower;
        private static Regex rePlus;
        private static Regex reMinus;
        private static Regex rePar;
        private static Regex reNum;
        /// <summary>
        /// Read once in the static constructor, so the patterns keep the decimal separator of the
        /// culture current when the type is first used.
        /// </summary>
        private static string dec; // includes decimal separator
        private static string num;
        private static string variable;

        /// <summary>
        /// Each delegate is called through DynamicInvoke with every argument boxed as a double.
        /// </summary>
        private Dictionary<string, Delegate> methods = new Dictionary<string, Delegate>();
        private VariableDictionary variables = null;

        static ExpressionEvaluator()
        {
            dec = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            // A number is either digits with an optional separator and fraction, or a separator
            // followed by digits, each with an optional sign and exponent; with "." as the
            // separator, both "-1.5E-3" and ".5" match.
            num = @"((?:(?:[-+]?\d+\" + dec + @"?\d*)|(?:[-+]?\" + dec + @"{1}\d+))(?:[Ee]+[-+]*\d+)?)";
            variable = @"^\s*[a-zA-Z_]+\w*\s*$";

            reVar = new Regex(variable);
            // Groups: 1 is an optional leading sign, 2 the first number, 3 the operator and 4 the
            // second number.
            reAddSub = new Regex(@"\s*([-+]?)\s*" + num + @"\s*([-+])\s*" + num);
            // The left operand may not directly follow a digit, the separator or ")" (spaces
            // allowed in between), so an operation never starts in the middle of a number.
            reMulDiv = new Regex(@"(?<![\d\" + dec + @")]\s*)" + num + @"\s*([/*])\s*" + num);
            rePower = new Regex(@"(?<![\d\" + dec + @")]\s*)" + num + @"\s*(\^)\s*" + num);
            // Drops a "+" that follows an operator, e.g. "3*+2" becomes "3*2".
            rePlus = new Regex(@"([-+/*^])\s*\+");
            // Turns "--" into "+", e.g. "3--2" becomes "3+2".
            reMinus = new Regex(@"\-\s*\-");
            // The lookbehind leaves "f(2)" alone, so a one-argument method call keeps its
            // parentheses for the method pattern.
            rePar = new Regex(@"(?<![A-Za-z0-9])" +
                              @"\(\s*" + num + @"\s*\)");
            // Matches only when the whole string is a single number; this is the loop's exit test.
            reNum = new Regex("^\\s*" + num + "\\s*$");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEvaluator"/> class.
        /// </summary>
        public ExpressionEvaluator()
        {
            variables = new VariableDictionary();
        }

        /// <summary>
        /// Gets the variables referenced by the expression
        /// </summary>
        public VariableDictionary Variables
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// Gets the methods referenced by the expression.
        /// </summary>
        public Dictionary<string, Delegate> Methods
        {
            get
            {
                return methods;
            }
        }

        /// <summary>
        /// Checks if the given string is a valid variable name
        /// </summary>
        /// <param name="name">Name of variable/field etc. </param>
        /// <returns>If name is valid or not</returns>
        public static bool CheckVariableName(string name)
        {
            // A valid name starts with a letter or underscore and continues with word characters;
            // surrounding whitespace is allowed.
            return reVar.IsMatch(name);
        }

        /// <summary>
        /// Evaluates the passed expression
        /// </summary>
        /// <param name="expr">Algebraic expression</param>
        /// <returns>Evaluated value</returns>
        public double Evaluate(string expr)
        {
            return ExceptionExtensions.ThrowOnError<Exception<ExpressionExceptionArgs>, double>(
                () =>
                {
                    Regex re_method;
                    string input_expr = expr; // for exception 
                    // Built from the method names present at call time; null skips the method step
                    // of every pass.
                    if (methods.Count > 0)
                    {
                        re_method = _GetMethods(methods);
                    }
                    else
                    {
                        re_method = null;
                    }

                    if (variables.Count > 0)
                    {
                        // Names are matched as whole words, ignoring case, and any surrounding
                        // whitespace is replaced along with the name.
                        expr = _GetVariables(variables).Replace(expr, new MatchEvaluator(_ReplaceVariable));
                    }

                    // One pass per iteration; the inner loops repeat because Replace only handles
                    // matches that do not overlap.
                    while (!reNum.IsMatch(expr))
                    {
                        string start_expr = expr;

                        //trim parantheses
                        expr = rePar.Replace(expr, "$1");

                        // remove + of addition
                        expr = reMinus.Replace(expr, "+");
                        expr = rePlus.Replace(expr, "$1");

                        // exponentiation
                        while (rePower.IsMatch(expr))
                        {
                            // "2^3^2" first gives "8^2" and then 64, because the leftmost match is
                            // replaced first.
                            expr = rePower.Replace(expr, new MatchEvaluator(_DoPower));
                        }

                        // division and multiplication
                        while (reMulDiv.IsMatch(expr))
                        {
                            expr = reMulDiv.Replace(expr, new MatchEvaluator(_DoMulDiv));
                        }

                        //addition and subtraction
                        while (reAddSub.IsMatch(expr))
                        {
                            // "1-2-3" becomes "-1-3" and then "-4", because group 1 picks up the
                            // leading "-" on the next match.
                            expr = reAddSub.Replace(expr, new MatchEvaluator(_DoAddSub));
                        }

                        if (re_method != null)
                        {
                            // methods
                            while (re_method.IsMatch(expr))
                            {
                                expr = re_method.Replace(expr, new MatchEvaluator(_DoMethod));
                            }
                        }

                        // No change in a whole pass means no rule applies; the message quotes the
                        // expression as it was before variable substitution.
                        if (start_expr.Equals(expr))
                        {
                            throw new Exception<ExpressionExceptionArgs>(new ExpressionExceptionArgs("Cannot resolve expression \"" + input_expr + "\". Please check variable names and operators (^*/+-)."));
                        }
                    }

                    // The culture-dependent parse matches the ToString formatting of the
                    // intermediate results.
                    return Convert.ToDouble(expr);
                }, 
                ex => new Exception<ExpressionExceptionArgs>(new ExpressionExceptionArgs(ex.Message, ex)));
            
        }

        private static Regex _GetVariables(IDictionary dict)
        {
            string reg_all = String.Empty;
            foreach (string reg in dict.Keys)
            {
                reg_all += reg + "|";
            }

            reg_all = reg_all.TrimEnd(new char[] { '|' });
            return new Regex(@"\s*(?<!\w)(" + reg_all + @")(?!\w)\s*", RegexOptions.IgnoreCase);
        }

        private static Regex _GetMethods(IDictionary dict)
        {
            string reg_all = String.Empty;
            foreach (string reg in dict.Keys)
            {
                reg_all += reg + "|";
            }

            reg_all = reg_all.TrimEnd(new char[] { '|' });
            // Group 1 is the name, group 2 captures every argument that is followed by a comma,
            // and group 3 is the last argument.
            return new Regex(@"(" + reg_all + @")\((?:\s*" + num + @"\s*,)*\s*" + num + @"\s*\)", RegexOptions.IgnoreCase);
        }

        private static string _DoPower(Match m)
        {
            double a = Convert.ToDouble(m.Groups[1].Value);
            double b = Convert.ToDouble(m.Groups[3].Value);
            // A result written in exponent form, such as "1E+22", still matches the number
            // pattern.
            return (Math.Pow(a, b)).ToString();
        }

        private static string _DoAddSub(Match m)
        {
            string sign_a = m.Groups[1].Value;
            string sign_b = m.Groups[3].Value;
            // The number text may carry its own sign as well; a "-" in group 1 negates it once
            // more.
            double a = sign_a == "-" ? Convert.ToDouble(m.Groups[2].Value) * -1 : Convert.ToDouble(m.Groups[2].Value);
            double b = sign_b == "-" ? Convert.ToDouble(m.Groups[4].Value) * -1 : Convert.ToDouble(m.Groups[4].Value);
            return (a + b).ToString();
        }

        private static string _DoMulDiv(Match m)
        {
            double a = Convert.ToDouble(m.Groups[1].Value);
            double b = Convert.ToDouble(m.Groups[3].Value);
            string op = m.Groups[2].Value;
            if (op == "*")
            {
                return (a * b).ToString();
            }
            else
            {
                // A non-finite quotient, such as from dividing by zero, is written as text the
                // number pattern does not match, so evaluation then ends in the cannot-resolve
                // exception.
                return (a / b).ToString();
            }
        }

        private string _DoMethod(Match m)
        {
            ArrayList arglist = new ArrayList();

            string name = m.Groups[1].Value;
            Group group = m.Groups[2];
            for (int i = 0; i < group.Captures.Count; i++)
            {
                // For "f(1, 2, 3)", group 2 captures 1 and 2 in order, and group 3 then adds 3.
                arglist.Add(Convert.ToDouble(group.Captures[i].Value));
            }

            group = m.Groups[3];
            for (int i = 0; i < group.Captures.Count; i++)
            {
                arglist.Add(Convert.ToDouble(group.Captures[i].Value));
            }

            return ((methods[name]).DynamicInvoke((object[])arglist.ToArray(typeof(object)))).ToString();
        }

        private string _ReplaceVariable(Match m)
        {
            string name = m.Groups[1].Value;
            // The value's text is inserted as-is and must itself match the number pattern, or the
            // loop stalls and throws.
            return ((variables[name]).ToString());
        }
    }
}
