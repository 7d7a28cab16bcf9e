using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// Command pattern implementation. 
    /// </summary>
    public class Command : ICommand, IDisposable
    {
        /// <summary>
        /// Null when the two-argument constructor is used; then no PropertyChanged subscription
        /// exists and Dispose does nothing.
        /// </summary>
        private readonly INotifyPropertyChanged viewmodel;
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;
        private bool disposed;
        private bool enabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Command" /> class.
        /// </summary>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="execute">The execute.</param>
        public Command(Predicate<object> canExecute, Action<object> execute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Command" /> class.
        /// </summary>
        /// <param name="viewmodel">The viewmodel.</param>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="execute">The execute.</param>
        /// <exception cref="System.ArgumentNullException">viewmodel</exception>
        public Command(INotifyPropertyChanged viewmodel, Predicate<object> canExecute, Action<object> execute)
            : this(canExecute, execute)
        {
            // Fields are set again after the chained constructor; the viewmodel must not be null
            // because it is subscribed to next.
            viewmodel.AssertNotNull(nameof(viewmodel));
            this.execute = execute;
            this.canExecute = canExecute;
            this.viewmodel = viewmodel;
            // Any property change on the viewmodel re-evaluates CanExecute, which may raise
            // CanExecuteChanged.
            this.viewmodel.PropertyChanged += this.ViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public virtual void Execute(object parameter)
        {
            execute(parameter);
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public virtual bool CanExecute(object parameter)
        {
            // The cached enabled flag starts true, so CanExecuteChanged is raised only when the
            // predicate result differs from the previous call.
            var wasEnabled = this.enabled;
            // canExecute must not be null; a null predicate throws here.
            this.enabled = canExecute(parameter);
            if (this.enabled != wasEnabled)
            {
                EventArgs.Empty.Raise(this, ref this.CanExecuteChanged);
            }
            return this.enabled;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method to handle final disposition
        /// </summary>
        /// <param name="disposing">True to dispose of resources</param>
        protected virtual void Dispose(bool disposing)
        {
            // The handler is removed only once; disposed stays false when there is no viewmodel.
            if (!this.disposed && disposing && this.viewmodel != null)
            {
                // de-register the handler
                this.viewmodel.PropertyChanged -= this.ViewModelOnPropertyChanged;
                this.disposed = true;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The viewmodel itself, not the command parameter, is passed to the predicate on
            // property changes.
            this.CanExecute(this.viewmodel);
        }
    }
}
