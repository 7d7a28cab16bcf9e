using DortaTor.Csa.Exceptions;
using System;

namespace Board.LegacyQevModules
{
    /// <summary>
    /// An exception for connecting to a Legacy QEV Modules
    /// </summary>
    [Serializable]
    public class QevExceptionArgs : ExceptionArgs
    {
    }
}
