using System;
using System.Diagnostics;

namespace DortaTor.Csa
{
    /// <summary>
    /// Contains extensions and helper methods for the <see cref="Exception"/> type.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Finds the root exception of an <see cref="Exception"/>.
        /// </summary>
        /// <param name="exception">The <see cref="Exception"/> at the start of the exception chain.</param>
        /// <returns>The <see cref="Exception"/> that is the inner-most inner exception, or <paramref name="exception"/> if no inner exceptions are found.</returns>
        /// <remarks><paramref name="exception"/> can be null and <see cref="Exception.InnerException"/> can also be null.
        /// This method is null safe; if <paramref name="exception"/> is null null will be returned.</remarks>
        public static Exception RootException(this Exception exception)
        {
            // Walks InnerException links to the last one. A null start skips the loop and returns
            // null. Example: A wrapping B wrapping C returns C.
            while(exception != null && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            return exception;
        }

        /// <summary>
        /// Finds the root exception of an exception and returns the error message.
        /// </summary>
        /// <param name="exception">The <see cref="Exception"/> at the start of the exception chain.</param>
        /// <returns>The results of <see cref="Exception.Message"/> for the inner-most inner exception resulting from 
        /// <see cref="RootException"/>, or null if no inner-most inner exception is available.</returns>
        public static string RootExceptionMessage(this Exception exception)
        {
            exception = exception.RootException();

            // A null root gives a null message rather than an exception.
            return exception == null ? null : exception.Message;
        }

        /// <summary>
        /// Runs an action and catches and exceptions.
        /// </summary>
        /// <param name="taskToCatch">The action to run.</param>
        /// <returns>true if no exception is caught, otherwise false.</returns>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> cannot be null.</remarks>
        public static bool TryExecute(this Action taskToCatch)
        {
            // Logging is off here, so a caught exception is reported only by the false return.
            return taskToCatch.TryExecute(false, string.Empty);
        }

        /// <summary>
        /// Runs an action and catches and exceptions.
        /// </summary>
        /// <param name="taskToCatch">The action to run.</param>
        /// <param name="logException">true to log caught exceptions, otherwise false.</param>
        /// <param name="logMessage">An error message to log when an exception is caught. This is only used when <paramref name="logException"/> is true.</param>
        /// <returns>true if no exception is caught, otherwise false.</returns>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> cannot be null.</remarks>
        public static bool TryExecute(this Action taskToCatch, bool logException, string logMessage)
        {
            // This check sits outside the try, so a null delegate raises ArgumentNullException to
            // the caller instead of becoming a false return.
            taskToCatch.AssertNotNull("taskToCatch");

            try
            {
                taskToCatch();
            }
            catch(Exception ex)
            {
                // Exceptions that RequiresThrow matches are rethrown with "throw;", which keeps
                // the original stack trace. They are never swallowed or logged here.
                if(ex.RequiresThrow())
                {
                    throw;
                }

                if(logException)
                {
                    // This goes to Trace listeners, not NLog. With no logMessage only ex.ToString()
                    // is written. Otherwise the message, a new line, then the full exception.
                    Trace.WriteLine(string.IsNullOrEmpty(logMessage) ? ex.ToString() : String.Format("{0}{1}{2}", logMessage, Environment.NewLine, ex));
                }

                // A swallowed exception is visible to the caller only through this false result.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs a function and catches and exceptions.
        /// </summary>
        /// <param name="taskToCatch">The function to run.</param>
        /// <param name="result">The result of running <paramref name="taskToCatch"/>. default(TResult) if dan exception was caught.</param>
        /// <returns>true if no exception is caught, otherwise false.</returns>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> cannot be null.</remarks>
        public static bool TryExecute<TResult>(this Func<TResult> taskToCatch, out TResult result)
        {
            return taskToCatch.TryExecute<TResult>(false, string.Empty, out result);
        }

        /// <summary>
        /// Runs a function and catches and exceptions.
        /// </summary>
        /// <param name="taskToCatch">The function to run.</param>
        /// <param name="logOnError">true to log caught exceptions, otherwise false.</param>
        /// <param name="errorMsg">An error message to log when an exception is caught. This is only used when <paramref name="logOnError"/> is true.</param>
        /// <param name="result">The result of running <paramref name="taskToCatch"/>. default(TResult) if dan exception was caught.</param>
        /// <returns>true if no exception is caught, otherwise false.</returns>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> cannot be null.</remarks>
        public static bool TryExecute<TResult>(this Func<TResult> taskToCatch, bool logOnError, string errorMsg, out TResult result)
        {
            taskToCatch.AssertNotNull("taskToCatch");
            // The flag is needed because the catch falls through to the shared return below
            // instead of returning itself.
            var noExceptionCaught = true;

            try
            {
                result = taskToCatch();
            }
            catch(Exception ex)
            {
                noExceptionCaught = false;
                // The out parameter must be set on every path that reaches the return, and the
                // catch falls through to it. A failed call therefore always yields
                // default(TResult), such as 0 or null.
                result = default(TResult);

                if(ex.RequiresThrow())
                {
                    throw;
                }

                if(logOnError)
                {
                    // Same format as the Action overload: the bare exception text when errorMsg is
                    // empty, otherwise errorMsg, a new line, then the exception.
                    Trace.WriteLine(string.IsNullOrEmpty(errorMsg) ? ex.ToString() : String.Format("{0}{1}{2}", errorMsg, Environment.NewLine, ex));
                }
            }

            return noExceptionCaught;
        }

        /// <summary>
        /// Executes a function, wrapping any encountered exception inside of another.
        /// </summary>
        /// <typeparam name="T">The type of exception to throw when one is caught by running <paramref name="taskToCatch"/>.</typeparam>
        /// <typeparam name="TResult">The type of the value returned when <paramref name="taskToCatch"/> is run successfully.</typeparam>
        /// <param name="taskToCatch">The function to run and catch exceptions.</param>
        /// <param name="wrapError">The function to run when an exception is caught with the caught exception as the input. The return value of this
        /// function must be assignable to <typeparam name="T"/>.</param>
        /// <returns>The value returned from running <paramref name="taskToCatch"/></returns>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> and <paramref name="wrapError"/> cannot be null.</remarks>
        public static TResult ThrowOnError<T, TResult>(this Func<TResult> taskToCatch, Func<Exception, T> wrapError) where T : Exception
        {
            taskToCatch.AssertNotNull("taskToCatch");
            // Both delegates are checked before the task runs, so a null wrapError fails at once
            // rather than only when the task throws.
            wrapError.AssertNotNull("wrapError");

            try
            {
                return taskToCatch();
            }
            catch(Exception ex)
            {
                if(ex.RequiresThrow())
                {
                    throw;
                }

                // The caught exception is only passed to wrapError. Whether it is kept as an inner
                // exception depends on wrapError. If wrapError itself throws, that exception
                // propagates instead.
                throw wrapError(ex);
            }
        }

        /// <summary>
        /// Executes an action, wrapping any encountered exception inside of another.
        /// </summary>
        /// <typeparam name="T">The type of exception to throw when one is caught by running <paramref name="taskToCatch"/>.</typeparam>
        /// <param name="taskToCatch">The action to run and catch exceptions.</param>
        /// <param name="wrapError">The function to run when an exception is caught with the caught exception as the input. The return value of this
        /// function must be assignable to <typeparam name="T"/>.</param>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> and <paramref name="wrapError"/> cannot be null.</remarks>
        public static void ThrowOnError<T>(this Action taskToCatch, Func<Exception, T> wrapError) where T : Exception
        {
            taskToCatch.AssertNotNull("taskToCatch");
            wrapError.AssertNotNull("wrapError");

            try
            {
                taskToCatch();
            }
            catch(Exception ex)
            {
                if(ex.RequiresThrow())
                {
                    throw;
                }

                // Same rule as the function overload: the caller decides the thrown type and
                // whether the original is kept.
                throw wrapError(ex);
            }
        }

        /// <summary>
        /// Executes an action, wrapping any encountered exception inside of another.
        /// </summary>
        /// <typeparam name="T">The type of exception to throw when one is caught by running <paramref name="taskToCatch"/>.</typeparam>
        /// <param name="taskToCatch">The action to run and catch exceptions.</param>
        /// <param name="makeArgs">The function to run when an exception is caught to create the input to <typeparamref name="T"/>'s constructor.</param>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> and <paramref name="makeArgs"/> cannot be null.</remarks>
        public static void ThrowOnError<T>(this Action taskToCatch, Func<T> makeArgs) where T : Exceptions.ExceptionArgs
        {
            taskToCatch.AssertNotNull("taskToCatch");
            makeArgs.AssertNotNull("makeArgs");

            try
            {
                taskToCatch();
            }
            catch(Exception ex)
            {
                if(ex.RequiresThrow())
                {
                    throw;
                }

                // makeArgs runs only on failure, so building the arguments costs nothing on
                // success. The message passed is empty and the caught exception goes in as the
                // third constructor argument.
                throw new Exceptions.Exception<T>(makeArgs(), string.Empty, ex);
            }
        }

        /// <summary>
        /// Executes a function, wrapping any encountered exception inside of another.
        /// </summary>
        /// <typeparam name="T">The type of exception to throw when one is caught by running <paramref name="taskToCatch"/>.</typeparam>
        /// <typeparam name="TResult">The type of the value returned when <paramref name="taskToCatch"/> is run successfully.</typeparam>
        /// <param name="taskToCatch">The function to run and catch exceptions.</param>
        /// <param name="makeArgs">The function to run when an exception is caught to create the input to <typeparamref name="T"/>'s constructor.</param>
        /// <returns>The value returned from running <paramref name="taskToCatch"/></returns>
        /// <remarks>Exceptions derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/> will not be caught and will be rethrown.
        /// <paramref name="taskToCatch"/> and <paramref name="makeArgs"/> cannot be null.</remarks>
        public static TResult ThrowOnError<T, TResult>(this Func<TResult> taskToCatch, Func<T> makeArgs) where T : Exceptions.ExceptionArgs
        {
            taskToCatch.AssertNotNull("taskToCatch");
            makeArgs.AssertNotNull("makeArgs");

            try
            {
                return taskToCatch();
            }
            catch(Exception ex)
            {
                if(ex.RequiresThrow())
                {
                    throw;
                }

                // Same wrapping as the Action overload. The successful return value passes
                // straight through the try.
                throw new Exceptions.Exception<T>(makeArgs(), string.Empty, ex);
            }
        }

        /// <summary>
        /// Returns true if the specified exception is derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/>, otherwise false.
        /// </summary>
        /// <param name="ex">The exception to check.</param>
        /// <returns>True if the specified exception is derived from <see cref="ApplicationException"/>, <see cref="InsufficientMemoryException"/>, and <see cref="OutOfMemoryException"/>, otherwise false.</returns>
        public static bool RequiresThrow(this Exception ex)
        {
            // InsufficientMemoryException derives from OutOfMemoryException, so the first test
            // already covers it. Every helper in this class defers to this method, so adding a
            // type here changes what all of them let through.
            if((ex is OutOfMemoryException) || (ex is ApplicationException) || (ex is InsufficientMemoryException))
            {
                return true;
            }

            return false;
        }
    }
}
