/*
 * Carries a RegisterOperationError as the payload of an ExceptionArgs, fixed at construction and
 * exposed read-only.
 */
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Control
{
    public class RegisterOperationExceptionArgs : ExceptionArgs
    {
        private readonly RegisterOperationError error;

        public RegisterOperationExceptionArgs(RegisterOperationError error)
        {
            this.error = error;
        }

        public RegisterOperationError Error => this.error;
    }
}
