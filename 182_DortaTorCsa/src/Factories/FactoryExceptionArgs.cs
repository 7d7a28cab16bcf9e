/*
 * Derives from ExceptionArgs with no members of its own, usable as ThrowOnError's argument type.
 */
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Factories
{
    public class FactoryExceptionArgs : ExceptionArgs
    {
        public FactoryExceptionArgs()
        {
            
        }
    }
}
