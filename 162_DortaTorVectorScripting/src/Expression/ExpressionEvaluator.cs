#region Using Directives

using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

#endregion

namespace DortaTor.Vector.Scripting.Expression
{
    /// <summary>
    /// This class implements an expression evaluator which calculates a double value from any
    /// given string expression. The expression can compose of double values, valid math operators
    /// (+ - / * ^) and variables. The implementation is based on regular expression evaluation
    /// technology. It uses .NET's RegExp class to resolve the string expression against the defined
    /// regular expression format. It then applies the math operation to the resulting expression
    /// terms.
    /// For more details about the implementation and evaluation of math expressions using
    /// RegExp, see the article at
    /// http://www.codeproject.com/cs/algorithms/expressionevaluator_part1.asp.
    /// </summary>
    public sealed class ExpressionEvaluator
    {
        #region Private and Static Variables

        static ExpressionEvaluator()
        {
            dec = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            // num has exactly one capturing group. Every num-operator-num pattern therefore has
            // the operands in groups 1 and 3 and the operator in group 2, and adding a capturing
            // group here shifts those indices. It matches forms such as "12", "-1.5", ".5" and
            // "3E-2".
            num = @"((?:(?:[-+]?\d+\" + dec + @"?\d*)|(?:[-+]?\" + dec + @"{1}\d+))(?:[Ee]+[-+]*\d+)?)";
            // Surrounding whitespace is accepted; VariableDictionary.Add trims it before storing.
            var = @"^\s*[a-zA-Z_]+\w*\s*$";

            reVar = new Regex(var);
            reAddSub = new Regex(num + @"\s*([-+])\s*" + num);
            reMulDiv = new Regex(@"(?<![\d\" + dec + @")]\s*)" + num + @"\s*([/*])\s*" + num);
            rePower = new Regex(@"(?<![\d\" + dec + @")]\s*)" + num + @"\s*(\^)\s*" + num);
            // Drops a plus that follows an operator, so "2*+3" becomes "2*3".
            rePlus = new Regex(@"([-+/*^])\s*\+");
            // Two minus signs, even with spaces between them, become one plus, so "5- -3" becomes
            // "5+3".
            reMinus = new Regex(@"\-\s*\-");
            // The lookbehind leaves the parentheses of a call such as "f(2)" for the method
            // pattern, and only a bare "(2)" becomes "2". A group is removed only once it holds a
            // single number, so inner groups are reduced in earlier passes.
            rePar = new Regex(@"(?<![A-Za-z0-9])\(\s*" + num + @"\s*\)");
            // The evaluation loop ends only when the whole string is one number.
            reNum = new Regex(@"^\s*" + num + @"\s*$");

        }

        static Regex reVar;
        static Regex reAddSub;
        static Regex reMulDiv;
        static Regex rePower;
        static Regex rePlus;
        static Regex reMinus;
        static Regex rePar;
        static Regex reNum;
        static string dec;
        static string num;
        static string var;

        #endregion

        #region Public Properties - Variables and Methods

        /// <summary>
        /// Provides access to the dictionary of variables associated with an expression.
        /// </summary>
        public VariableDictionary Variables { get; }

        /// <summary>
        /// Named delegates that an expression calls as name(arg, ...) with numeric arguments.
        /// </summary>
        public MethodDictionary Methods { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates an instance of the ExpressionEvaluator class.
        /// </summary>
        public ExpressionEvaluator()
        {
            // Each evaluator has its own variables and methods, while the compiled patterns are
            // shared statics.
            Variables = new VariableDictionary();
            Methods = new MethodDictionary();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Checks whether a given string is valid as a variable name.
        /// </summary>
        /// <param name="name">Name to be verified</param>
        /// <remarks>Valid names must consist of alphabetical characters (a-z), underscores (_), or numbers (0-9).
        /// Spaces are not allowed. Also, name must begin with an alphabetical or underscore character.</remarks>
        /// <returns>true if valid; false otherwise</returns>
        public static bool CheckVariableName(string name)
        {
            // Whitespace around the name is accepted, and a null name makes IsMatch throw
            // ArgumentNullException.
            return reVar.IsMatch(name);
        }

        /// <summary>
        /// Evaluates the specified string expression.
        /// </summary>
        /// <param name="expr">Expression to be evaluated</param>
        /// <returns>The result of the evaluation</returns>
        public double Evaluate(string expr)
        {
            try
            {
                // keep a copy of the original
                string original = expr;

                // build a Regex that matches calls to the defined methods
                Regex reMethods = null;
                // The method pattern is built from the dictionary contents at the start of each
                // call. With no methods, call syntax is never reduced.
                if (Methods.Count > 0)
                {
                    reMethods = _GetMethods(Methods);
                }

                // do variable substitution if there are variables
                if (Variables.Count > 0)
                {
                    // get a Regex that will match variable names as keys of the variable dictionary
                    Regex reVars = _GetVariables(Variables);

                    // use the Regex to find variable names, then replace each match with the _ReplaceVariable method
                    expr = reVars.Replace(expr, _ReplaceVariable);

                }

                // used for later checking if math has been done on the expression
                string prev;

                // loop until the expression has been reduced to a single number
                while (!reNum.IsMatch(expr))
                {
                    // keep track of expressions entering this evaluation loop
                    prev = expr;

                    // remove parenthesis if any
                    expr = rePar.Replace(expr, "$1");

                    // replace - - with +
                    expr = reMinus.Replace(expr, "+");

                    // remove a + that follows another operator
                    expr = rePlus.Replace(expr, "$1");

                    // Loop the following order of math operations:
                    // 1. Exponents
                    // 2. Multiplication and division
                    // 3. Addition and Subtraction
                    // 4. Method calls

                    while (rePower.IsMatch(expr))
                    {
                        // Each Replace reduces all non-overlapping pairs left to right, so powers
                        // group to the left: "2^3^2" becomes "8^2" and then 64.
                        expr = rePower.Replace(expr, _DoPower);
                    }

                    // This runs after powers, so "2*3^2" becomes "2*9" and then 18. A zero divisor
                    // yields infinity or NaN, whose text no number pattern matches, so evaluation
                    // then fails to resolve.
                    while (reMulDiv.IsMatch(expr))
                    {
                        expr = reMulDiv.Replace(expr, _DoMulDiv);
                    }

                    // "10-4-3" first becomes "6-3", because "-3" has no left operand left in that
                    // sweep, and then becomes 3.
                    while (reAddSub.IsMatch(expr))
                    {
                        expr = reAddSub.Replace(expr, _DoAddSub);
                    }

                    if (reMethods != null)
                    {
                        // Calls run last in each pass, after their arguments have become plain
                        // numbers. An argument that still holds an operator is matched only in a
                        // later pass.
                        while (reMethods.IsMatch(expr))
                        {
                            expr = reMethods.Replace(expr, _DoMethod);
                        }
                    }

                    // if nothing changed in this pass, the expression cannot be evaluated
                    if ( prev.Equals(expr))
                    {
                        throw new ExpressionException("Cannot resolve expression \"" + original + "\". Please check variable names and operators (^*/+-).");
                    }

                }

                // Parses with the current culture, matching the separator built into num.
                return Convert.ToDouble(expr);
            }
            catch (ExpressionException)
            {
                // Rethrown as is, so the message and stack are kept instead of being wrapped
                // twice.
                throw;
            }
            catch ( Exception ex )
            {
                // Any other failure, such as a parse error or an exception from a called method,
                // is wrapped so that callers need to catch only ExpressionException.
                throw new ExpressionException(ex.Message, ex);
            }
        }
        #endregion // Public Methods

        #region Private Methods

        // generates a Regex for all the variable names in the dictionary
        private static Regex _GetVariables(IDictionary dict)
        {
            // Joins the keys into one alternation such as "a|b" and matches it case-insensitively.
            // Surrounding whitespace is consumed, so "x + 1" with x = 5 becomes "5+1". Keys go in
            // unescaped; Add limits them to letters, digits and underscores.
            string exp = string.Empty;
            foreach (string key in dict.Keys)
            {
                exp = exp + key + "|";
            }
            exp = exp.TrimEnd('|');

            return new Regex(@"\s*(?<!\w)(" + exp + @")(?!\w)\s*", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Matches name(arg, ..., arg) with at least one numeric argument, so "f()" never matches.
        /// The num inside the repeated group is group 2 and holds every argument but the last; the
        /// final num is group 3. For "max(1, 2, 3)", group 2 captures "1" and "2", and group 3
        /// captures "3".
        /// </summary>
        private static Regex _GetMethods(IDictionary dict)
        {
            // create a regex string to match any method names from the input dictionary
            string exp = string.Empty;
            foreach (string key in dict.Keys)
            {
                exp = exp + key + "|";
            }
            exp = exp.TrimEnd('|');

            return new Regex(@"(" + exp + @")\((?:\s*" + num + @"\s*,)*\s*" + num + @"\s*\)", RegexOptions.IgnoreCase);
        }

        // evaluates x^y where x and y are regex groups 1 and 3
        private static string _DoPower(Match m)
        {
            // The result is written back with ToString under the current culture, the same
            // separator num expects.
            double op1 = Convert.ToDouble(m.Groups[1].Value);
            double op2 = Convert.ToDouble(m.Groups[3].Value);
            return Math.Pow(op1, op2).ToString();
        }

        // evaluates x+y and x-y where x and y are regex groups 1 and 3
        private static string _DoAddSub(Match m)
        {
            double op1 = Convert.ToDouble(m.Groups[1].Value);
            double op2 = Convert.ToDouble(m.Groups[3].Value);
            if (m.Groups[2].Value == "+")
                return (op1 + op2).ToString();
            else
                return (op1 - op2).ToString();
        }

        // evaluates x*y and x/y where x and y are regex groups 1 and 3
        private static string _DoMulDiv(Match m)
        {
            double op1 = Convert.ToDouble(m.Groups[1].Value);
            double op2 = Convert.ToDouble(m.Groups[3].Value);
            if (m.Groups[2].Value == "*")
                return (op1 * op2).ToString();
            else
                return (op1 / op2).ToString();
        }

        /// <summary>
        /// Arguments are passed in order as boxed doubles, so the delegate must take that many
        /// double parameters or DynamicInvoke throws. The return value goes through ToString and
        /// must read back as a number.
        /// </summary>
        private string _DoMethod(Match m)
        {
            // the name of the method
            string methodName = m.Groups[1].Value;

            // gather the parameters into an array
            ArrayList parameters = new ArrayList();

            // leading params are captured by group 2
            Group g = m.Groups[2];
            for (int i = 0; i < g.Captures.Count; i++)
            {
                parameters.Add(Convert.ToDouble(g.Captures[i].Value));
            }

            // last param is captured by group 3
            g = m.Groups[3];
            for (int i = 0; i < g.Captures.Count; i++)
            {
                parameters.Add(Convert.ToDouble(g.Captures[i].Value));
            }

            return Methods[methodName].DynamicInvoke((object[])parameters.ToArray(typeof(object))).ToString();
        }

        // looks up the value of the given variable from its dictionary
        private string _ReplaceVariable(Match m)
        {
            string key = m.Groups[1].Value;
            return Variables[key].ToString();
        }

        #endregion
    }

    /// <summary>
    /// The VariableDictionary class stores all the variables along with their values that are used to
    /// evaluate a given expression.
    /// </summary>
    public class VariableDictionary : DictionaryBase
    {
        #region Private and Static Variables

        static VariableDictionary()
        {
            reVar = new Regex(Var);
        }

        /// <summary>
        /// This is the same pattern ExpressionEvaluator uses, so CheckVariableName and Add accept
        /// the same names.
        /// </summary>
        const string Var = @"^\s*[a-zA-Z_]+\w*\s*$";
        static Regex reVar;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new VariableDictionary object.
        /// </summary>
        public VariableDictionary()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns an ICollection of all the variables in this dictionary.
        /// </summary>
        public ICollection Keys
        {
            get { return Dictionary.Keys; }
        }

        /// <summary>
        /// Gets or sets the value of an existing variable.
        /// </summary>
        /// <param name="key">The name of the variable</param>
        /// <returns>The current value of the specified variable</returns>
        public double this[string key]
        {
            get
            {
                // A missing name yields null from the underlying Hashtable, and unboxing null
                // throws NullReferenceException.
                return (double)Dictionary[key];
            }
            // Stores the key as given, without the check and trimming that Add applies, and
            // creates the entry if it is absent.
            set { Dictionary[key] = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Removes a variable from this dictionary by its name. Note that if the variable does
        /// not exist, this method will fail silently.
        /// </summary>
        /// <param name="key">The name of the variable</param>
        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }

        /// <summary>
        /// Checks if a variable with given name exists.
        /// </summary>
        /// <param name="key">The name of the variable</param>
        /// <returns>true if it exists; false otherwise</returns>
        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }

        /// <summary>
        /// Adds a new variable (when its name and value are specified) to the dictionary.
        /// </summary>
        /// <param name="key">The name of the variable</param>
        /// <param name="value">The value of the variable</param>
        /// <exception cref="ExpressionException">Invalid name format or key already exists</exception>
        public void Add(string key, double value)
        {
            // The check runs on the untrimmed name, and the name is trimmed before storing. A name
            // that is already present, after trimming, makes Hashtable.Add throw
            // ArgumentException.
            if (reVar.IsMatch(key))
            {
                try
                {
                    Dictionary.Add(key.Trim(), value);
                }
                catch (System.ArgumentException ex)
                {
                    throw new ExpressionException("The variable \"" + key + "\" already exists. Please use a different name.", ex);
                }
            }
            else
            {
                throw new ExpressionException("Invalid variable name format for \"" + key + "\"");
            }
        }

        #endregion
    }

    /// <summary>
    /// Storage for expression evaluation methods.
    /// </summary>
    public class MethodDictionary : DictionaryBase
    {

        #region Public Properties

        /// <summary>
        /// Returns an ICollection of all methods in this dictionary.
        /// </summary>
        public ICollection Keys
        {
            get { return Dictionary.Keys; }
        }

        /// <summary>
        /// Gets or sets a method.
        /// </summary>
        /// <param name="key">The name of the method</param>
        /// <returns>The method</returns>
        public Delegate this[string key]
        {
            // Returns null for a missing name or for a value that is not a delegate.
            get { return Dictionary[key] as Delegate; }
            set { Dictionary[key] = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removes a method from this dictionary by its name. Note that if the method does
        /// not exist, this method will fail silently.
        /// </summary>
        /// <param name="key">The name of the method</param>
        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }

        /// <summary>
        /// Checks if a method with the given name exists.
        /// </summary>
        /// <param name="key">The name of the method</param>
        /// <returns>true if it exists; false otherwise</returns>
        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }

        /// <summary>
        /// Adds a new method.
        /// </summary>
        /// <param name="key">The name of the method</param>
        /// <param name="value">The method</param>
        /// <exception cref="ExpressionException">Key already exists</exception>
        public void Add(string key, Delegate value)
        {
            try
            {
                // Names are stored untrimmed and unchecked, and are later inserted unescaped into
                // the call pattern.
                Dictionary.Add(key, value);
            }
            catch (ArgumentException ex)
            {
                throw new ExpressionException("The method \"" + key + "\" already exists. Please use a different name.", ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents an exception thrown from the expression evaluator.
    /// </summary>
    public class ExpressionException : Exception
    {
        /// <summary>
        /// Creates a new instance of the ExpressionException class.
        /// </summary>
        public ExpressionException() : base() { }

        /// <summary>
        /// Creates a new instance of the ExpressionException class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The message to represent the error</param>
        public ExpressionException(string message) : base(message) { }

        /// <summary>
        /// Creates a new instance of the ExpressionException class
        /// with a specified error message and a reference to the inner
        /// exception thrown.
        /// </summary>
        /// <param name="message">The message to represent the error</param>
        /// <param name="innerException">Inner exception thrown</param>
        public ExpressionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
