using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Defines an item shown in aa list to select preferred language for generating source code.
    /// </summary>
    public class LanguageSelectorItem : ViewModelBase
    {
        private bool isSelected;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageSelectorItem"/> class.
        /// </summary>
        /// <param name="language">Language to be displayed in list.</param>
        /// <param name="isSelected">Is the item selected in list.</param>
        public LanguageSelectorItem(string language, bool isSelected)
        {
            this.Language = language;
            // Set through the property so the initial value also raises change notification.
            this.IsSelected = isSelected;
        }

        /// <summary>
        /// Gets or sets language name.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is the item selected in list.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.OnPropertyChanged(nameof(this.IsSelected));
            }
        }
    }
}
