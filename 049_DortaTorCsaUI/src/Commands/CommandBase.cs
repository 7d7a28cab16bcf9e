/*
 * Gives commands an ICommand base that can run by default, since CanExecute returns true unless a
 * subclass overrides it; subclasses raise CanExecuteChanged through OnCanExecuteChanged.
 */
namespace DortaTor.Csa.UI.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Base of the named commands handed out by the <see cref="CommandManager"/>.
    /// </summary>
    public abstract class CommandBase : ICommand, IDisposable
    {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping every handler releases the subscribers the event still holds, so the
                // command raises nothing to them after it is disposed.
                this.CanExecuteChanged = null;
            }
        }

        protected void OnCanExecuteChanged()
        {
            this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
