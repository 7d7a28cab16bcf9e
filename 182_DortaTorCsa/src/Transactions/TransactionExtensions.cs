/*
 * Reads the result of a finished transaction, either through the typed ITransactionResult
 * interface or by reflection on that interface found on the unproxied type. TryGetResult signals
 * failure with false and GetResult throws InvalidOperationException; both refuse a transaction
 * that is not finished or has an exception.
 */
using System;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Transactions
{
    public static class TransactionExtensions
    {
        /// <summary>
        /// tries to get the result via the type definition
        /// </summary>
        /// <typeparam name="TResult"> the type of the result </typeparam>
        /// <param name="transaction"> the transaction </param>
        /// <param name="result"> out value</param>
        /// <returns> true if successful</returns>
        public static bool TryGetResult<TResult>(this Transaction transaction, out TResult result)
        {
            // Set first so every false return leaves result at its default.
            result = default(TResult);
            if (transaction == null)
            {
                return false;
            }

            if (transaction.State != TransactionState.Finished || transaction.HasException)
            {
                return false;
            }

            // Direct path when the transaction implements the interface with exactly this TResult.
            if (transaction is ITransactionResult<TResult>)
            {
                result = (transaction as ITransactionResult<TResult>).Result;
                return true;
            }

            var transactionResultType = transaction.GetType().StripProxyTypes();
            // Looking up the open generic's full name finds the closed interface whatever its type
            // argument, for example ITransactionResult<int> when TResult is object;
            // Type.GetInterface throws AmbiguousMatchException if more than one closed form is
            // implemented.
            transactionResultType = transactionResultType.GetInterface(typeof(ITransactionResult<>).FullName);

            if (transactionResultType == default(Type))
            {
                return false;
            }

            var resultProperty = transactionResultType
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(p => p.Name.EndsWith("Result"));

            try
            {
                // A value that does not cast to TResult is reported as false; for example an int
                // result read as long fails to unbox and returns false.
                result = (TResult)resultProperty.GetValue(transaction);
                return true;
            }
            catch (InvalidCastException)
            {
            }

            return false;
        }
        
        /// <summary>
        /// gets the result via the ITransactionResult interface.
        /// </summary>
        /// <param name="transaction">The transaction with an interface ITransactionResult</param>
        /// <returns> transaction's "Result" property value</returns>
        public static object GetResult(this Transaction transaction)
        {
            // A null transaction is rejected before any state is read.
            transaction.AssertParameterNotNull(nameof(transaction));

            if (transaction.State != TransactionState.Finished || transaction.HasException)
            {
                throw new InvalidOperationException("Transaction is not finished or has an exception");
            }

            var transactionResultType = transaction.GetType().StripProxyTypes();
            transactionResultType = transactionResultType.GetInterface(typeof(ITransactionResult<>).FullName);

            if (transactionResultType == default(Type))
            {
                throw new InvalidOperationException(@"Transaction does not implement ITransactionResult!");
            }

            // Takes the first property of the interface, with no name filter.
            var resultProperty = transactionResultType
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault();
            if (resultProperty == null)
            {
                throw new InvalidOperationException(@"Transaction result is not accessible!");
            }

            // Reads through the interface's PropertyInfo on the instance, so value-type results
            // come back boxed.
            return resultProperty.GetValue(transaction);
        }
    }
}
