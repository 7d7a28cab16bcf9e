using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DortaTor.Csa.UI.Controls {
  public class Command : ICommand{
    private readonly Action<object> execute;
    private readonly Predicate<object> canExecute;
    /// <summary>
    /// Last predicate result, starting true, so a first evaluation returning false raises
    /// CanExecuteChanged.
    /// </summary>
    private bool enabled = true;

    public Command(System.ComponentModel.INotifyPropertyChanged viewModel, Predicate<object> canExecute, Action<object> execute) {
      this.execute = execute;
      this.canExecute = canExecute;
      // Any view model property change re-runs the predicate with the view model as its parameter;
      // the result is discarded, and only the change notification matters.
      viewModel.PropertyChanged += (sender, args) => { this.CanExecute(viewModel); };
    }

    public event EventHandler CanExecuteChanged;
    public void Execute(object parameter) {
      this.execute(parameter);
    }

    public bool CanExecute(object parameter) {
      var oldEnabled = this.enabled;
      this.enabled = this.canExecute(parameter);
      // Raises the event only when the result flips, e.g. true then false, and not on repeated
      // equal results.
      if ((this.enabled != oldEnabled) && (this.CanExecuteChanged != null)) {
        this.CanExecuteChanged(this, EventArgs.Empty);
      }
      return this.enabled;
    }
  }
}
