/*
 * Checks the result of the previous transaction against the scripted ExpectedResult string, and
 * throws an assert exception carrying AssertFailedResult when they differ. The expected text is
 * first converted to the result's runtime type. Arrays are parsed as a comma-separated list of the
 * element type, strings are compared directly, and other types go through ParseStringValue.
 * Previous must be set before invocation, and DoInvoke is sealed so subclasses cannot change this
 * check.
 */
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Transactions
{
    public abstract class AssertEqualTransaction<TAssertArg>:Transaction, IUseResult
    {
        private TAssertArg assertFailedResult;
        private string expectedResult;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string ExpectedResult
        {
            get { return expectedResult; }
            set { expectedResult = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public TAssertArg AssertFailedResult
        {
            get { return assertFailedResult; }
            set { assertFailedResult = value; }
        }

        /// <summary>
        /// Make a weak reference to the previous, so we don't prevent the garbage collector from collecting it
        /// </summary>
        private System.WeakReference previous=new System.WeakReference(null);

        /// <summary>
        /// Returns null once the referenced transaction has been garbage collected, since only a
        /// weak reference is held.
        /// </summary>
        public Transaction Previous
        {
            get { return previous.Target as Transaction; }
            set { previous.Target = value; }
        }

        protected sealed override void DoInvoke()
        {
            object result;
            // If no result is available, every comparison is skipped and control reaches the
            // failure throw.
            if (Previous.TryGetResult(out result))
            {
                var restype = result.GetType();
                if (restype.IsArray)
                {
                    // HAW-4434: ExpectedResult can come in as "0xFF, 0x31, 0x00, 0x15, 0x83, 0x81, 0x31, 0x84, 0x87, 0x82", so the split
                    // won't be an array and not equate.
                    var elementType = restype.GetElementType();
                    var expectedValue = DortaTor.Csa.Numerics.StringParsingExtensions.ParseCsvArrayV2(this.ExpectedResult, elementType, false, false, null);

                    // OfType boxes both sequences, so elements are compared by value and in order,
                    // and a difference in length fails the check.
                    if (expectedValue.OfType<object>().SequenceEqual(((System.Collections.IEnumerable)result).OfType<object>()))
                    {
                        return;
                    }
                }
                else if (restype == typeof(string))
                {
                    if (ExpectedResult.EqualsOrdinal((string) result, true))
                    {
                        return;
                    }
                }
                else
                {
                    var expectedValue = ParseStringValue(ExpectedResult, restype);
                    // Equals on the boxed value only matches when the parsed value has the same
                    // runtime type as the result, which ParseStringValue produces from restype.
                    if (expectedValue.Equals(result))
                    {
                        return;
                    }
                }
            }

            throw new Exception<AssertExceptionArgs<TAssertArg>>(new AssertExceptionArgs<TAssertArg>(AssertFailedResult),
                string.Format("The expected result {0} did not match the actual result {1}", expectedResult, result));
        }

        private object ParseStringValue(string value, System.Type type)
        {
            // Integral types go through ParseNumber, and every other type goes through
            // Convert.ChangeType using the current culture.
            if (!type.IsIntegralValueType())
            {
                return System.Convert.ChangeType(value, type);
            }

            return value.ParseNumber(type);
        }
    }
}
