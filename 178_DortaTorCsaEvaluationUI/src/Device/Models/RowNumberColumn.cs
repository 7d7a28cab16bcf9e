namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Defines the <see cref="RowNumberColumn" />
    /// </summary>
    public class RowNumberColumn : GridViewDataColumn
    {
        /// <summary>
        /// Creates the cell element showing the row number.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>The <see cref="FrameworkElement"/> for the cell.</returns>
        public override FrameworkElement CreateCellElement(Telerik.Windows.Controls.GridView.GridViewCell cell, object dataItem)
        {
            // Reuse the TextBlock already in the cell, if there is one, rather than creating a new
            // element each time.
            TextBlock rowNum = cell.Content as TextBlock;

            if (rowNum == null)
            {
                rowNum = new TextBlock();
            }

            rowNum.FontWeight = FontWeights.Bold;
            rowNum.IsEnabled = false;
            // Numbers are 1-based positions in the grid's Items, so index 0 shows "1". An item
            // that is not found gives an index of -1 and shows "0".
            rowNum.Text = string.Format("{0}", this.DataControl.Items.IndexOf(dataItem) + 1);

            return rowNum;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="args">The args.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // The items can only be hooked once the column is attached to a grid, because
            // DataControl is null before that.
            if (args.PropertyName == "DataControl" && this.DataControl != null && this.DataControl.Items != null)
            {
                this.DataControl.Items.CollectionChanged += (s, e) =>
                {
                    // Only removals trigger a refresh, because the rows after a removed one shift
                    // up and their numbers would otherwise go stale.
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        this.Refresh();
                    }
                };
            }
        }
    }
}
