namespace DortaTor.Csa.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Text box that reads "Search Bit Fields" until the user types a search.
    /// </summary>
    public class SearchBox : TextBox
    {
        private const string Placeholder = "Search Bit Fields";

        public SearchBox()
        {
            this.SeachBoxCleared();
        }

        /// <summary>
        /// Clears the search, showing the placeholder again.
        /// </summary>
        public void SeachBoxCleared()
        {
            this.Text = Placeholder;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (this.Text == Placeholder)
            {
                this.Text = string.Empty;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (string.IsNullOrEmpty(this.Text))
            {
                this.SeachBoxCleared();
            }
        }
    }
}
