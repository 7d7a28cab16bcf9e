using System;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Transactions
{
    /// <summary>
    /// Represents resolution exception details.
    /// </summary>
    [Serializable]
    public class ResolveExceptionArgs : ExceptionArgs
    {
    }
}
