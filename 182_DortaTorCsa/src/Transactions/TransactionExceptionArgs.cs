/*
 * Exception arguments for failures during transaction execution; Details always returns the same
 * fixed message.
 */
using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Transactions
{
    [Serializable]
    public class TransactionExceptionArgs : ExceptionArgs
    {
        private string msg = "Exception in transaction execution.";

        public TransactionExceptionArgs()
        {
        }

        public override string Details
        {
            get
            {
                return this.msg;
            }
        }
    }
}
