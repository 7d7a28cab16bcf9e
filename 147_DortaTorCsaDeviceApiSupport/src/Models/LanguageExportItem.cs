/*
 * Holds one language name with a checkable flag for a selection list, and raises a change
 * notification when the flag is set so bound views refresh.
 */
using DortaTor.Csa.UI;

namespace DortaTor.Csa.DeviceApiSupport.Models
{
    public class LanguageExportItem : ViewModelBase
    {
        private bool isChecked;

        public LanguageExportItem(string language, bool isChecked)
        {
            Language = language;
            IsChecked = isChecked;
        }

        public string Language { get; set; }

        public bool IsChecked
        {
            get => isChecked;

            set 
            { 
                // The notification fires on every set, even when the value is unchanged.
                isChecked = value;

                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }
}
