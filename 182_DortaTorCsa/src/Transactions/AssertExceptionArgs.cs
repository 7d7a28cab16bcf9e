/*
 * Serializable exception arguments that carry the code chosen by the caller, reported when an
 * assertion fails.
 */
using System;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Transactions
{
    [Serializable]
    public class AssertExceptionArgs<TAssertCode> : ExceptionArgs
    {
        private TAssertCode code;

        public AssertExceptionArgs(TAssertCode code)
        {
            this.code = code;
        }

        public TAssertCode Code { get { return code; } }
    }
}
