/*
 * Bindable view-model that pairs a WizardViewModel with its grid placement (row, column, spans)
 * and a deferral flag. Each setter compares against the current value and raises PropertyChanged
 * only on a real change, so repeated assignments do not refresh bindings. This object owns the
 * wrapped WizardViewModel and disposes it along with itself.
 */
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Chips.CustomNodes.ViewModels
{
    public class WizardNodeElementViewModel : ViewModelBase
    {
        private string row;
        private string rowSpan;
        private string column;
        private string columnSpan;
        private bool isDeferred;
        private WizardViewModel wizardViewModel;

        /// <summary>
        /// Width and the expander flag are not carried here; only placement and deferral are.
        /// </summary>
        public WizardNodeElementViewModel(WizardViewModel wizardViewModel, string row, string column,
                                          string rowSpan, string columnSpan, bool isDeferred)
        {
            this.wizardViewModel = wizardViewModel;
            this.row = row;
            this.rowSpan = rowSpan;
            this.column = column;
            this.columnSpan = columnSpan;
            this.isDeferred = isDeferred;
        }
        public WizardViewModel WizardViewModel
        {
            get => this.wizardViewModel;
            // Assigning a new wizard view model does not dispose the one it replaces; only the
            // instance held at Dispose time is disposed.
            set
            {
                if( this.wizardViewModel == value )
                    return;

                this.wizardViewModel = value;
                OnPropertyChanged(nameof(this.WizardViewModel));
            }
        }

        public string Row
        {
            get => row;
            set
            {
                // Strings compare by value, so setting an equal string from a different source
                // raises no notification.
                if( row == value )
                    return;

                this.row = value;
                OnPropertyChanged(nameof( this.Row ));
            }
        }

        public string RowSpan
        {
            get => rowSpan;
            set
            {
                if( rowSpan == value )
                    return;

                this.rowSpan = value;
                OnPropertyChanged(nameof( this.RowSpan ));
            }
        }

        public string Column
        {
            get => column;
            set
            {
                if( column == value )
                    return;

                this.column = value;
                OnPropertyChanged(nameof( this.Column ));
            }
        }

        public string ColumnSpan
        {
            get => columnSpan;
            set
            {
                if( columnSpan == value )
                    return;

                this.columnSpan = value;
                OnPropertyChanged(nameof( this.ColumnSpan ));
            }
        }

        public bool IsDeferred
        {
            get => isDeferred;
            set
            {
                if( isDeferred == value )
                    return;

                this.isDeferred = value;
                OnPropertyChanged(nameof( this.IsDeferred ));
            }
        }

        /// <summary>
        /// When disposing, the held wizard view model is disposed and the field set to null, so
        /// WizardViewModel reads null afterwards; base disposal runs last in both branches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.wizardViewModel.Dispose();
                this.wizardViewModel = null;
            }
            base.Dispose(disposing);
        }
    }
}
