/*
 * Serializable ExceptionArgs subtype with no fields of its own; only its type sets it apart.
 */
using System;

using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Exceptions {
    [Serializable]
    public class DataSourceExceptionArgs : ExceptionArgs {
        public DataSourceExceptionArgs() {
        }
    }
}
