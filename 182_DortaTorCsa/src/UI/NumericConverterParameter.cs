/*
 * Holds a prefix, a decimal place count and a suffix for numeric display; each setter calls the
 * inherited OnPropertyChanged only when the new value differs from the stored one.
 */
namespace DortaTor.Csa.UI
{
    public class NumericConverterParameter: ViewModelBase
    {
        private string prefix;

        public string Prefix
        {
            get { return prefix; }
            set
            {
                if (prefix != value)
                {
                    prefix = value;
                    // The name is passed as a literal, so renaming the property means renaming
                    // this string too.
                    OnPropertyChanged("Prefix");
                }
            }
        }
        private int decimalPlaces;

        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set
            {
                if (decimalPlaces != value)
                {
                    decimalPlaces = value;
                    OnPropertyChanged("DecimalPlaces");
                }
            }
        }
        private string suffix;

        public string Suffix
        {
            get { return suffix; }
            set
            {
                if (suffix != value)
                {
                    suffix = value;
                    OnPropertyChanged("Suffix");
                }
            }
        }
    }
}
