/*
 * Shows one configuration setting, either as a single-value editor whose template is chosen by its
 * widget or as an editable grid for a collection setting. DataContext changes drive the editor
 * setup. Grid column generation hides the item id column and swaps bound columns for WidgetColumn
 * instances. The DeleteRowColumn is moved to the last display position when the grid loads and
 * after each row added through the view model's command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Validation;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Settings.Views
{
    /// <summary>
    ///     Interaction logic for FluentSettingComponent.xaml
    /// </summary>
    public partial class FluentSettingComponent : UserControl
    {
        /// <summary>
        /// Last DataContext seen as a ConfigurationSettingViewModel; null when the context is of
        /// another type.
        /// </summary>
        private ConfigurationSettingViewModel model;

        public FluentSettingComponent()
        {
            InitializeComponent();
        }

        private void SettingControlOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The first DataContext assignment has a null OldValue but a set NewValue. A null
            // NewValue is compared safely by this call.
            if (Equals(e.NewValue, e.OldValue))
            {
                return;
            }

            model = DataContext as ConfigurationSettingViewModel;
            if (model == null)
            {
                return;
            }

            // Do this only for single values
            if (!model.SettingIsSingleValue)
            {
                return;
            }
            SettingEditor.Content = model;
            // The resource key is built from the widget name, so widget X looks up
            // DeviceParameterXWidget; a missing key or a resource that is not a DataTemplate
            // leaves ContentTemplate null.
            SettingEditor.ContentTemplate =
                TryFindResource($"DeviceParameter{model.ParameterWidget}Widget") as DataTemplate;

            // Widgets listed as boolean sit at the right edge, all others fill the width.
            SettingEditor.HorizontalAlignment = ValidatorWidgets.BooleanWidgets.Contains(model.ParameterWidget)
                ? HorizontalAlignment.Right
                : HorizontalAlignment.Stretch;
        }

        private void DataGridOnAutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
            if (e.Column.Header.ToString().EqualsOrdinal("SettingsCollectionItemId"))
            {
                e.Column.IsVisible = false;
                return;
            }

            if (e.Column is GridViewBoundColumnBase column)
            {
                // The replacement keeps the generated binding and sorts on the bound property's
                // name; columns that are not bound columns stay as generated.
                e.Column = new WidgetColumn
                {
                    Header = e.ItemPropertyInfo.Name,
                    DataMemberBinding = column.DataMemberBinding,
                    SortMemberPath = e.ItemPropertyInfo.Name
                };
            }
        }


        private void CheckDeleteColumnIndex()
        {
            // Last valid display index: with five columns count is 4, so a delete column at index
            // 2 is moved to 4, while one already at 4 is left alone.
            int count = CollectionSettingsGridView.Columns.Count - 1;
            DeleteRowColumn deleteColumn = CollectionSettingsGridView.Columns.OfType<DeleteRowColumn>()
                .FirstOrDefault();
            if (deleteColumn == null)
            {
                return;
            }

            if (deleteColumn.DisplayIndex >= count)
            {
                return;
            }

            deleteColumn.DisplayIndex = count;
        }

        private void SettingsCollectionGridViewLoaded(object sender, RoutedEventArgs e)
        {
            CheckDeleteColumnIndex();
        }

        private void AddRow(object sender, RoutedEventArgs e)
        {
            if(!(DataContext is ConfigurationSettingViewModel setting))
            {
                return;
            }
            setting.AddRowCommand.Execute(null);
            // Checked again after the row is added so the delete column stays last.
            CheckDeleteColumnIndex();
        }
    }
}
