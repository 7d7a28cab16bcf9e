/*
 * Pairs a display label with a selection flag for one option and keeps the MainViewModel passed in
 * at construction. Each assignment to the flag first calls that model's CheckCanConvert and then
 * raises the change notification for bound views.
 */
using DortaTor.Csa;

namespace MacroToHexConverter.ViewModels
{
    public class IncludeOptionItem : ViewModelBase
    {
        private string displayText = string.Empty;
        private bool isSelected = true;
        private MainViewModel viewModel;
        public IncludeOptionItem(MainViewModel viewModel, string displayText, bool isSelected)
        {
            // The fields are set directly, so construction raises no notification and doesn't call
            // CheckCanConvert.
            this.displayText = displayText;
            this.isSelected = isSelected;
            this.viewModel = viewModel;
        }

        public string DisplayText
        {
            get { return displayText; }
            private set
            {
                displayText = value;
                OnPropertyChanged(() => DisplayText);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                viewModel.CheckCanConvert();
                OnPropertyChanged(() => IsSelected);
            }
        }
    }
}
