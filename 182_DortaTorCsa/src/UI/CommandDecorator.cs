namespace DortaTor.Csa.UI
{
    using System;
    using System.Windows.Input;

    using DortaTor.Csa.Extensions;

    /// <summary>The command decorator class.</summary>
    public sealed class CommandDecorator : ICommand, IDisposable
    {
        /// <summary>The command.</summary>
        private ICommand command;
        /// <summary>The execute action.</summary>
        private Action<ICommand, object> execute;

        /// <summary>Initializes a new instance of the <see cref="CommandDecorator" /> class.</summary>
        /// <param name="command">The command.</param>
        /// <param name="execute">The execute action.</param>
        /// <exception cref="ArgumentNullException">The command parameter cannot be null.</exception>
        public CommandDecorator(ICommand command, Action<ICommand, object> execute)
        {
            command.AssertNotNull("command");
            // This subscription lets the wrapped command reach this decorator for as long as the
            // command lives. Dispose unsubscribes it.
            command.CanExecuteChanged += this.OnCanExecuteChanged;
            this.command = command;
            this.execute = execute;
        }

        /// <summary>The event raised when the can execute changes.</summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>Determines whether this <see cref="CommandDecorator" /> can execute in its current state.</summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True if this can execute otherwise false.</returns>
        public bool CanExecute(object parameter)
        {
            // Availability comes from the wrapped command. Only Execute is replaced.
            return this.command.CanExecute(parameter);
        }

        /// <summary>Performs the command's action.</summary>
        /// <param name="parameter">The command parameter.</param>
        public void Execute(object parameter)
        {
            // The action receives the wrapped command, so it can run that command before, after or
            // instead of its own work.
            this.execute(this.command, parameter);
        }

        /// <summary>Releases all the resources used by this <see cref="CommandDecorator" />.</summary>
        public void Dispose()
        {
            // A second Dispose finds the command already null and does not unsubscribe again.
            if (this.command != null)
            {
                this.command.CanExecuteChanged -= this.OnCanExecuteChanged;
            }

            this.command = null;
        }

        /// <summary>Raises CanExecuteChanged event.</summary>
        /// <param name="sender">The command sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            // The wrapped command is passed as the sender, not this decorator.
            EventArgs.Empty.Raise(this.command, ref this.CanExecuteChanged);
        }
    }
}
