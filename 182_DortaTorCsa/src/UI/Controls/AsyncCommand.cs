using System;
using System.ComponentModel;
using System.Threading.Tasks;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// Asynchronous implementation of the Command pattern.
    /// </summary>
    public class AsyncCommand : Command, IAsyncCommand
    {
        private readonly Func<object, Task> executeAsync;
        private readonly Action<Exception> asyncErrorHandler;
        /// <summary>
        /// Guards against re-entry; it is read and written without a lock, so it relies on calls
        /// coming from a single thread.
        /// </summary>
        private bool isExecuting;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand" /> class.
        /// </summary>
        /// <param name="viewmodel">The viewmodel.</param>
        /// <param name="asyncErrorHandler">The asynchronous error handler.</param>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="executeAsync">An asynchronous delegate to execute</param>
        /// <exception cref="ArgumentNullException">viewmodel</exception>
        public AsyncCommand(INotifyPropertyChanged viewmodel, Action<Exception> asyncErrorHandler, Predicate<object> canExecute, Func<object, Task> executeAsync)
            : base(viewmodel, canExecute, o => { })
        {
            executeAsync.AssertNotNull(nameof(executeAsync));
            this.executeAsync = executeAsync;
            this.asyncErrorHandler = asyncErrorHandler;
        }

        /// <summary>
        /// Execute the command from the ViewModel layer.
        /// </summary>
        /// <param name="parameter"></param>
        public async Task ExecuteAsync(object parameter)
        {
            // A second call while the first is still running returns at once instead of queuing.
            if (isExecuting) return;

            try
            {
                isExecuting = true;
                // ConfigureAwait(true) resumes on the captured context, so the finally block and
                // the error handler run on the calling thread.
                await executeAsync(parameter).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                // Exceptions never escape ExecuteAsync: without a handler they are only written to
                // the trace log.
                if (asyncErrorHandler == null)
                {
                    TraceLogger.WriteLine("{0}", e);
                }
                else
                {
                    asyncErrorHandler(e);
                }
            }
            finally
            {
                // Cleared in finally so the command becomes executable again after success or
                // failure.
                isExecuting = false;
            }
        }

        /// <summary>
        /// Executes the action when triggered from a XAML control.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            DoExecute(parameter);
        }

        /// <summary>
        /// Executes the command logic.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private async void DoExecute(object parameter)
        {
            await ExecuteAsync(parameter).ConfigureAwait(true);
        }

        /// <summary>
        /// Determines whether this instance can execute asynchronously.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute asynchronously; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            // While running the command reports it cannot execute, which disables bound controls.
            return !isExecuting && base.CanExecute(parameter);
        }
    }
}
