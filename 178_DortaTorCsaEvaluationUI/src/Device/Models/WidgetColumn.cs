namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    using DortaTor.Csa.Settings;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Defines the <see cref="WidgetColumn" />
    /// </summary>
    public class WidgetColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// Creates the Cell Element where editing is not allowed.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>The <see cref="FrameworkElement"/> for the cell.</returns>
        public override FrameworkElement CreateCellElement(Telerik.Windows.Controls.GridView.GridViewCell cell, object dataItem)
        {
            // Only DataRowView items are handled; any other item type gets no cell element.
            DataRowView dataRowView = dataItem as DataRowView;

            if (dataRowView != null)
            {
                // The column's SortMemberPath is matched against ParameterName to find this row's
                // setting. If no setting in the row matches, the method returns null.
                var configurationSetting = dataRowView.Row.ItemArray.OfType<ConfigurationSettingViewModel>().FirstOrDefault(x => x.ParameterName == this.SortMemberPath);

                if (configurationSetting != null)
                {
                    var cc = new ContentControl();

                    // need to use cell.TryFindResource here because Application.Current.TryFindResource
                    // always tries to return a resource named "WidgetInt" (for example) rather than
                    // looking up the parameter resource name.
                    cc.ContentTemplate = cell.TryFindResource($"DeviceParameter{configurationSetting.ParameterWidget}Widget") as DataTemplate;

                    // The cell's content comes from the column's DataMemberBinding, and the
                    // template only decides how it is shown. If no matching template resource is
                    // found, ContentTemplate stays null.
                    cc.SetBinding(ContentControl.ContentProperty, this.DataMemberBinding);

                    return cc;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the Cell Element where editing is allowed.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>The <see cref="FrameworkElement"/> for the cell.</returns>
        public override FrameworkElement CreateCellEditElement(Telerik.Windows.Controls.GridView.GridViewCell cell, object dataItem)
        {
            // Edit mode reuses the view element, so a cell looks and binds the same whether or not
            // it is being edited.
            return this.CreateCellElement(cell, dataItem);
        }
    }
}
