// Stands in for Telerik UI for WPF: the data grid (RadGridView, its columns, cells, filters, editing events
// and CSV export). Without a display no rows or cells are realized; the item list, column generation,
// filtering, search, selection, editing of the current cell and the export do their work on the data.
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls.GridView.Cells;
    using Telerik.Windows.Data;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
    using GridViewColumnCollection = Telerik.Windows.Controls.GridViewColumnCollection;

    /// <summary>The grid's data side: items, columns, filters, selection, current cell and editing.</summary>
    public class GridViewDataControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(GridViewDataControl), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged, CoerceSelectedItem));

        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            nameof(CurrentItem), typeof(object), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(
            nameof(AutoGenerateColumns), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        private readonly List<GridViewColumn> generatedColumns = new List<GridViewColumn>();
        private bool updatingSelection;
        private string searchText;

        public GridViewDataControl()
        {
            this.Items = new DataItemCollection();
            this.Columns = new GridViewColumnCollection();
            this.Columns.CollectionChanged += this.OnColumnsChanged;
            this.SelectedItems = new ObservableCollection<object>();
            this.SelectedItems.CollectionChanged += this.OnSelectedItemsChanged;
            this.FilterDescriptors = new FilterDescriptorCollection();
            this.FilterDescriptors.CollectionChanged += this.OnFilterDescriptorsChanged;
            this.CommandBindings.Add(new CommandBinding(RadGridViewCommands.SearchByText, this.OnSearchByText));
        }

        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public event EventHandler<GridViewAutoGeneratingColumnEventArgs> AutoGeneratingColumn;

        public event EventHandler<EventArgs> DataLoaded;

        public event EventHandler<GridViewBeginningEditRoutedEventArgs> BeginningEdit;

        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating;

        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;

        /// <summary>Raised when a cell's element is made; no cells are made without a display.</summary>
        public event EventHandler<CellEventArgs> CellLoaded;

        /// <summary>Raised when the filter list of a column opens; it opens only in the grid's own display.</summary>
        public event EventHandler<GridViewDistinctValuesLoadingEventArgs> DistinctValuesLoading;

        /// <summary>Raised after the user filters through the column headers, which the display provides.</summary>
        public event EventHandler<GridViewFilteredEventArgs> Filtered;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The source items that pass the filters and the search, in source order.</summary>
        public DataItemCollection Items { get; }

        public GridViewColumnCollection Columns { get; }

        public FilterDescriptorCollection FilterDescriptors { get; }

        public ObservableCollection<object> SelectedItems { get; }

        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        public object CurrentItem
        {
            get => this.GetValue(CurrentItemProperty);
            set => this.SetValue(CurrentItemProperty, value);
        }

        public bool AutoGenerateColumns
        {
            get => (bool)this.GetValue(AutoGenerateColumnsProperty);
            set => this.SetValue(AutoGenerateColumnsProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)this.GetValue(IsReadOnlyProperty);
            set => this.SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>The cell being worked on, when one has been made current.</summary>
        public GridViewCell CurrentCell { get; private set; }

        public GridViewColumn CurrentColumn { get; private set; }

        public bool IsInEditMode { get; private set; }

        public GridViewCellInfo CurrentCellInfo
        {
            get => new GridViewCellInfo(this.CurrentItem, this.CurrentColumn, this.CurrentCell);
            set
            {
                this.CurrentCell = value?.Cell as GridViewCell;
                this.CurrentColumn = value?.Column;
                this.CurrentItem = value?.Item;
            }
        }

        /// <summary>Puts the current cell into edit mode unless the grid is read-only or BeginningEdit cancels.</summary>
        public bool BeginEdit()
        {
            if (this.IsReadOnly || this.CurrentColumn == null || this.CurrentColumn.IsReadOnly)
            {
                return false;
            }

            var args = new GridViewBeginningEditRoutedEventArgs(this.CurrentCell, this.CurrentItem);
            this.BeginningEdit?.Invoke(this, args);
            if (args.Cancel)
            {
                return false;
            }

            // No cells are realized in this stub, so CurrentCell stays null unless a caller sets
            // CurrentCellInfo with a cell. Edit mode is then entered without any editor, and
            // CommitEdit writes back the value the item already had.
            if (this.CurrentCell != null)
            {
                this.CurrentCell.Value = CellValueReader.GetValue(this.CurrentColumn, this.CurrentItem);
                this.CurrentCell.IsInEditMode = true;
            }

            this.IsInEditMode = true;
            return true;
        }

        /// <summary>
        /// Validates the edited value of the current cell (CellValidating), writes it to the item's member and
        /// raises CellEditEnded; an invalid value keeps the cell in edit mode.
        /// </summary>
        public bool CommitEdit()
        {
            if (!this.IsInEditMode)
            {
                return true;
            }

            var cell = this.CurrentCell;
            object oldValue = CellValueReader.GetValue(this.CurrentColumn, this.CurrentItem);
            object newValue = cell != null ? cell.Value : oldValue;
            var validating = new GridViewCellValidatingEventArgs(cell, oldValue, newValue);
            this.CellValidating?.Invoke(this, validating);
            if (!validating.IsValid)
            {
                return false;
            }

            CellValueReader.SetValue(this.CurrentColumn, this.CurrentItem, newValue);
            this.EndEdit(cell, oldValue, newValue, GridViewEditAction.Commit);
            return true;
        }

        /// <summary>Brings an item into view; without a display there is nothing to scroll.</summary>
        public void ScrollIntoView(object dataItem)
        {
        }

        /// <summary>The distinct values of a column's member, over the shown items or over all source items.</summary>
        public IEnumerable<object> GetDistinctValues(GridViewColumn column, bool filter)
        {
            IEnumerable items = filter ? (IEnumerable)this.Items : (this.ItemsSource ?? this.Items);
            return items.Cast<object>().Select(item => CellValueReader.GetValue(column, item)).Distinct().ToList();
        }

        /// <summary>
        /// The shown items as CSV: a header line of the visible columns' headers, in display order, then one line
        /// per item; a value holding a comma, quote or line break is quoted.
        /// </summary>
        public string ToCsv()
        {
            var columns = this.Columns.Where(c => c.IsVisible).OrderBy(c => c.DisplayIndex).ToList();
            var text = new StringBuilder();
            text.AppendLine(string.Join(",", columns.Select(c => CsvField(c.Header))));
            foreach (object item in this.Items)
            {
                text.AppendLine(string.Join(",", columns.Select(c => CsvField(CellValueReader.GetValue(c, item)))));
            }

            return text.ToString();
        }

        internal void RefreshFilter()
        {
            var descriptors = this.FilterDescriptors.ToList();
            string search = this.searchText;
            if (descriptors.Count == 0 && string.IsNullOrEmpty(search))
            {
                this.Items.Filter = null;
                return;
            }

            this.Items.Filter = item => descriptors.All(d => d.SatisfiesFilter(item)) && this.MatchesSearch(item, search);
        }

        private static string CsvField(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }

            return text;
        }

        private bool MatchesSearch(object item, string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                return true;
            }

            var columns = this.Columns.OfType<GridViewBoundColumnBase>().ToList();
            IEnumerable<object> values = columns.Count > 0
                ? columns.Select(c => CellValueReader.GetValue(c, item))
                : new[] { item };
            return values.Any(v => (Convert.ToString(v, CultureInfo.CurrentCulture) ?? string.Empty).IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        private void OnSearchByText(object sender, ExecutedRoutedEventArgs e)
        {
            this.searchText = e.Parameter as string ?? Convert.ToString(e.Parameter, CultureInfo.CurrentCulture);
            this.RefreshFilter();
            e.Handled = true;
        }

        private void EndEdit(GridViewCell cell, object oldValue, object newValue, GridViewEditAction action)
        {
            if (cell != null)
            {
                cell.IsInEditMode = false;
            }

            this.IsInEditMode = false;
            this.CellEditEnded?.Invoke(this, new GridViewCellEditEndedEventArgs(cell, oldValue, newValue, action));
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            grid.Items.SetSource((IEnumerable)e.NewValue);
            if (grid.AutoGenerateColumns)
            {
                grid.GenerateColumns((IEnumerable)e.NewValue);
            }

            grid.DataLoaded?.Invoke(grid, EventArgs.Empty);
        }

        /// <summary>One data column per item property, each offered to AutoGeneratingColumn to change or cancel.</summary>
        private void GenerateColumns(IEnumerable source)
        {
            foreach (var column in this.generatedColumns)
            {
                this.Columns.Remove(column);
            }

            this.generatedColumns.Clear();
            foreach (var property in ItemProperties.FromSource(source))
            {
                GridViewColumn column = new GridViewDataColumn
                {
                    Header = property.Name,
                    DataMemberBinding = new System.Windows.Data.Binding(property.Name),
                };
                var args = new GridViewAutoGeneratingColumnEventArgs(column, property);
                this.AutoGeneratingColumn?.Invoke(this, args);
                if (args.Cancel || args.Column == null)
                {
                    continue;
                }

                this.generatedColumns.Add(args.Column);
                this.Columns.Add(args.Column);
            }
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (GridViewColumn column in e.OldItems ?? new GridViewColumn[0])
            {
                this.RemoveLogicalChild(column);
                column.DataControl = null;
            }

            foreach (GridViewColumn column in e.NewItems ?? new GridViewColumn[0])
            {
                this.AddLogicalChild(column);
                column.DataControl = this;
            }

            for (int i = 0; i < this.Columns.Count; i++)
            {
                if (this.Columns[i].DisplayIndex < 0)
                {
                    this.Columns[i].DisplayIndex = i;
                }
            }
        }

        private void OnFilterDescriptorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (IFilterDescriptor descriptor in e.OldItems ?? new IFilterDescriptor[0])
            {
                descriptor.PropertyChanged -= this.OnFilterDescriptorPropertyChanged;
            }

            foreach (IFilterDescriptor descriptor in e.NewItems ?? new IFilterDescriptor[0])
            {
                descriptor.PropertyChanged += this.OnFilterDescriptorPropertyChanged;
            }

            this.RefreshFilter();
        }

        private void OnFilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshFilter();
        }

        /// <summary>Only one of the shown items can be selected; anything else selects nothing.</summary>
        private static object CoerceSelectedItem(DependencyObject d, object value)
        {
            return value != null && !((GridViewDataControl)d).Items.Contains(value) ? null : value;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            if (grid.updatingSelection)
            {
                return;
            }

            grid.updatingSelection = true;
            try
            {
                var removed = grid.SelectedItems.ToList();
                grid.SelectedItems.Clear();
                var added = new List<object>();
                if (e.NewValue != null)
                {
                    grid.SelectedItems.Add(e.NewValue);
                    added.Add(e.NewValue);
                }

                grid.SelectionChanged?.Invoke(grid, new SelectionChangeEventArgs(added, removed));
            }
            finally
            {
                grid.updatingSelection = false;
            }
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.updatingSelection)
            {
                return;
            }

            this.updatingSelection = true;
            try
            {
                this.SelectedItem = this.SelectedItems.FirstOrDefault();
                var added = e.NewItems?.Cast<object>().ToList() ?? new List<object>();
                var removed = e.OldItems?.Cast<object>().ToList() ?? new List<object>();
                this.SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(added, removed));
            }
            finally
            {
                this.updatingSelection = false;
            }
        }
    }

    public enum GridViewEditAction
    {
        Cancel,
        Commit,
    }

    /// <summary>A cell or header cell of a column.</summary>
    public class GridViewCellBase : ContentControl
    {
        public GridViewColumn Column { get; set; }
    }

    /// <summary>A data cell: its value, and whether it is being edited.</summary>
    public class GridViewCell : GridViewCellBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(GridViewCell), new PropertyMetadata(null));

        public object Value
        {
            get => this.GetValue(ValueProperty);
            set => this.SetValue(ValueProperty, value);
        }

        public bool IsInEditMode { get; set; }
    }

    public class GridViewHeaderCell : GridViewCellBase
    {
    }

    /// <summary>A row of the grid, showing one item.</summary>
    public class GridViewRow : ContentControl
    {
        public object Item => this.DataContext;
    }

    public class GridViewFilteredEventArgs : EventArgs
    {
        public GridViewFilteredEventArgs(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed)
        {
            this.Added = added;
            this.Removed = removed;
        }

        public IEnumerable<IFilterDescriptor> Added { get; }

        public IEnumerable<IFilterDescriptor> Removed { get; }
    }

    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(GridViewCellBase cell)
        {
            this.Cell = cell;
        }

        public GridViewCellBase Cell { get; }
    }

    /// <summary>The distinct values a column filters on, compared with the item's value by an operator.</summary>
    public class DistinctValuesFilterDescriptor
    {
        private readonly ColumnFilterDescriptor owner;
        private readonly List<object> distinctValues = new List<object>();
        private FilterOperator comparisonOperator = FilterOperator.IsEqualTo;

        internal DistinctValuesFilterDescriptor(ColumnFilterDescriptor owner)
        {
            this.owner = owner;
        }

        public FilterOperator DistinctValuesComparisonOperator
        {
            get => this.comparisonOperator;
            set
            {
                this.comparisonOperator = value;
                this.owner.OnChanged();
            }
        }

        public bool IsActive => this.distinctValues.Count > 0;

        public void AddDistinctValue(object value)
        {
            this.distinctValues.Add(value);
            this.owner.OnChanged();
        }

        public void Clear()
        {
            this.distinctValues.Clear();
            this.owner.OnChanged();
        }

        internal bool SatisfiesFilter(object value)
        {
            return this.distinctValues.Any(v => FilterDescriptor.Compare(value, this.comparisonOperator, v, false));
        }
    }

    /// <summary>
    /// A column's filter: while it has distinct values it stands in the grid's FilterDescriptors and keeps
    /// only the items whose value of the column matches one of them.
    /// </summary>
    public class ColumnFilterDescriptor : IFilterDescriptor, ISuspendNotifications
    {
        private int suspendCount;
        private bool changedWhileSuspended;

        public ColumnFilterDescriptor(GridViewColumn column)
        {
            this.Column = column;
            this.DistinctFilter = new DistinctValuesFilterDescriptor(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public GridViewColumn Column { get; }

        public DistinctValuesFilterDescriptor DistinctFilter { get; }

        public bool IsActive => this.DistinctFilter.IsActive;

        public bool NotificationsSuspended => this.suspendCount > 0;

        public bool SatisfiesFilter(object item)
        {
            return !this.IsActive || this.DistinctFilter.SatisfiesFilter(CellValueReader.GetValue(this.Column, item));
        }

        public void SuspendNotifications()
        {
            this.suspendCount++;
        }

        public void ResumeNotifications()
        {
            if (this.suspendCount > 0 && --this.suspendCount == 0 && this.changedWhileSuspended)
            {
                this.changedWhileSuspended = false;
                this.OnChanged();
            }
        }

        internal void OnChanged()
        {
            if (this.NotificationsSuspended)
            {
                this.changedWhileSuspended = true;
                return;
            }

            var grid = this.Column.DataControl;
            if (grid != null)
            {
                bool listed = grid.FilterDescriptors.Contains(this);
                if (this.IsActive && !listed)
                {
                    grid.FilterDescriptors.Add(this);
                }
                else if (!this.IsActive && listed)
                {
                    grid.FilterDescriptors.Remove(this);
                }
            }

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsActive)));
        }
    }
}

namespace Telerik.Windows.Controls.GridView.Cells
{
    using System;
    using System.Globalization;
    using Telerik.Windows.Data;

    /// <summary>Reads and writes the value a column shows for an item, through the column's member path.</summary>
    public static class CellValueReader
    {
        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            var converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
            return converter.CanConvertFrom(value.GetType())
                ? converter.ConvertFrom(null, CultureInfo.CurrentCulture, value)
                : Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        public static object GetValue(GridViewColumn column, object item)
        {
            string path = (column as GridViewBoundColumnBase)?.DataMemberBinding?.Path?.Path;
            return string.IsNullOrEmpty(path) ? null : MemberValue.Get(item, path);
        }

        public static void SetValue(GridViewColumn column, object item, object value)
        {
            string path = (column as GridViewBoundColumnBase)?.DataMemberBinding?.Path?.Path;
            if (string.IsNullOrEmpty(path) || item == null)
            {
                return;
            }

            int dot = path.LastIndexOf('.');
            object owner = dot < 0 ? item : MemberValue.Get(item, path.Substring(0, dot));
            string member = dot < 0 ? path : path.Substring(dot + 1);
            if (owner is System.Data.DataRowView rowView)
            {
                var type = (column as GridViewBoundColumnBase)?.DataType ?? rowView.Row.Table.Columns[member]?.DataType ?? typeof(object);
                rowView[member] = ConvertTo(value, type) ?? DBNull.Value;
                return;
            }

            var property = System.ComponentModel.TypeDescriptor.GetProperties(owner).Find(member, false);
            if (property == null || property.IsReadOnly)
            {
                return;
            }

            property.SetValue(owner, ConvertTo(value, property.PropertyType));
        }
    }
}

namespace Telerik.Windows.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>The properties of the items a grid shows.</summary>
    internal static class ItemProperties
    {
        /// <summary>The item properties of a source: a typed list's own, else the element type's (or the first item's).</summary>
        public static IEnumerable<System.ComponentModel.ItemPropertyInfo> FromSource(IEnumerable source)
        {
            PropertyDescriptorCollection properties = null;
            if (source is ITypedList typedList)
            {
                properties = typedList.GetItemProperties(null);
            }
            else if (source != null)
            {
                var elementType = source.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    .Select(i => i.GetGenericArguments()[0])
                    .FirstOrDefault(t => t != typeof(object));
                object first = source.Cast<object>().FirstOrDefault();
                if (elementType != null && !elementType.IsInterface)
                {
                    properties = TypeDescriptor.GetProperties(elementType);
                }
                else if (first != null)
                {
                    properties = TypeDescriptor.GetProperties(first);
                }
                else if (elementType != null)
                {
                    properties = TypeDescriptor.GetProperties(elementType);
                }
            }

            return properties == null
                ? Enumerable.Empty<System.ComponentModel.ItemPropertyInfo>()
                : properties.Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p => new System.ComponentModel.ItemPropertyInfo(p.Name, p.PropertyType, p)).ToList();
        }
    }
}

namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Controls.GridView.Cells;
    using Telerik.Windows.Data;

    public class RadGridView : GridViewDataControl
    {
        /// <summary>
        /// RowIndicatorVisibility is only stored in this stub; nothing reads it and no row
        /// indicator column is drawn, whereas the real RadGridView shows or hides its row indicator
        /// column by it.
        /// </summary>
        public static readonly DependencyProperty RowIndicatorVisibilityProperty = DependencyProperty.Register(
            nameof(RowIndicatorVisibility), typeof(Visibility), typeof(RadGridView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// ShowGroupPanel is only stored in this stub; no group panel exists to show or hide, and
        /// no grouping is done, unlike the real RadGridView, which shows its group panel by this
        /// value.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(
            nameof(ShowGroupPanel), typeof(bool), typeof(RadGridView), new PropertyMetadata(true));

        public Visibility RowIndicatorVisibility
        {
            get => (Visibility)this.GetValue(RowIndicatorVisibilityProperty);
            set => this.SetValue(RowIndicatorVisibilityProperty, value);
        }

        public bool ShowGroupPanel
        {
            get => (bool)this.GetValue(ShowGroupPanelProperty);
            set => this.SetValue(ShowGroupPanelProperty, value);
        }
    }

    /// <summary>Commands the grid handles.</summary>
    public static class RadGridViewCommands
    {
        /// <summary>Shows only the items with a column value containing the parameter text; empty text shows all.</summary>
        public static readonly RoutedUICommand SearchByText = new RoutedUICommand("Search by text", nameof(SearchByText), typeof(RadGridViewCommands));
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }

    /// <summary>A column of the grid.</summary>
    public class GridViewColumn : FrameworkContentElement, INotifyPropertyChanged
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(GridViewColumn), new PropertyMetadata(null, OnDependencyPropertyChanged));

        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            nameof(CellTemplate), typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null, OnDependencyPropertyChanged));

        public static readonly DependencyProperty CellEditTemplateProperty = DependencyProperty.Register(
            nameof(CellEditTemplate), typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null, OnDependencyPropertyChanged));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true, OnDependencyPropertyChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(GridViewColumn), new PropertyMetadata(false, OnDependencyPropertyChanged));

        public static readonly DependencyProperty DisplayIndexProperty = DependencyProperty.Register(
            nameof(DisplayIndex), typeof(int), typeof(GridViewColumn), new PropertyMetadata(-1, OnDependencyPropertyChanged));

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            nameof(Width), typeof(double), typeof(GridViewColumn), new PropertyMetadata(double.NaN, OnDependencyPropertyChanged));

        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register(
            nameof(MinWidth), typeof(double), typeof(GridViewColumn), new PropertyMetadata(20d, OnDependencyPropertyChanged));

        public static readonly DependencyProperty UniqueNameProperty = DependencyProperty.Register(
            nameof(UniqueName), typeof(string), typeof(GridViewColumn), new PropertyMetadata(null, OnDependencyPropertyChanged));

        public static readonly DependencyProperty SortMemberPathProperty = DependencyProperty.Register(
            nameof(SortMemberPath), typeof(string), typeof(GridViewColumn), new PropertyMetadata(null, OnDependencyPropertyChanged));

        private GridViewDataControl dataControl;
        private ColumnFilterDescriptor columnFilterDescriptor;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Header
        {
            get => this.GetValue(HeaderProperty);
            set => this.SetValue(HeaderProperty, value);
        }

        public DataTemplate CellTemplate
        {
            get => (DataTemplate)this.GetValue(CellTemplateProperty);
            set => this.SetValue(CellTemplateProperty, value);
        }

        public DataTemplate CellEditTemplate
        {
            get => (DataTemplate)this.GetValue(CellEditTemplateProperty);
            set => this.SetValue(CellEditTemplateProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)this.GetValue(IsVisibleProperty);
            set => this.SetValue(IsVisibleProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)this.GetValue(IsReadOnlyProperty);
            set => this.SetValue(IsReadOnlyProperty, value);
        }

        public int DisplayIndex
        {
            get => (int)this.GetValue(DisplayIndexProperty);
            set => this.SetValue(DisplayIndexProperty, value);
        }

        public double Width
        {
            get => (double)this.GetValue(WidthProperty);
            set => this.SetValue(WidthProperty, value);
        }

        public double MinWidth
        {
            get => (double)this.GetValue(MinWidthProperty);
            set => this.SetValue(MinWidthProperty, value);
        }

        /// <summary>The width given, or the minimum width while none is given (no layout measures the cells).</summary>
        public double ActualWidth => double.IsNaN(this.Width) ? this.MinWidth : Math.Max(this.Width, this.MinWidth);

        public string UniqueName
        {
            get => (string)this.GetValue(UniqueNameProperty);
            set => this.SetValue(UniqueNameProperty, value);
        }

        public string SortMemberPath
        {
            get => (string)this.GetValue(SortMemberPathProperty);
            set => this.SetValue(SortMemberPathProperty, value);
        }

        /// <summary>The grid the column belongs to.</summary>
        public GridViewDataControl DataControl
        {
            get => this.dataControl;
            internal set
            {
                if (!ReferenceEquals(this.dataControl, value))
                {
                    this.dataControl = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.DataControl)));
                }
            }
        }

        public ColumnFilterDescriptor ColumnFilterDescriptor => this.columnFilterDescriptor ?? (this.columnFilterDescriptor = new ColumnFilterDescriptor(this));

        /// <summary>The element that shows the item's value: the cell template's content, or a text block.</summary>
        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            if (this.CellTemplate != null)
            {
                return new ContentPresenter { Content = dataItem, ContentTemplate = this.CellTemplate };
            }

            return new TextBlock { Text = Convert.ToString(CellValueReader.GetValue(this, dataItem), System.Globalization.CultureInfo.CurrentCulture) };
        }

        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            if (this.CellEditTemplate != null)
            {
                return new ContentPresenter { Content = dataItem, ContentTemplate = this.CellEditTemplate };
            }

            return this.CreateCellElement(cell, dataItem);
        }

        /// <summary>Asks the cells to be drawn again; without a display no cells are realized.</summary>
        public void Refresh()
        {
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            this.PropertyChanged?.Invoke(this, args);
        }

        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewColumn)d).OnPropertyChanged(new PropertyChangedEventArgs(e.Property.Name));
        }
    }

    /// <summary>A column bound to a member of the items.</summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding dataMemberBinding;

        public Binding DataMemberBinding
        {
            get => this.dataMemberBinding;
            set
            {
                this.dataMemberBinding = value;
                string path = value?.Path?.Path;
                if (this.SortMemberPath == null)
                {
                    this.SortMemberPath = path;
                }

                if (this.UniqueName == null)
                {
                    this.UniqueName = path;
                }

                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.DataMemberBinding)));
            }
        }

        /// <summary>The type of the column's values; an edited value is converted to it before it is written.</summary>
        public Type DataType { get; set; }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>
    /// This stub's check box column adds nothing to a bound column. Its cells come from
    /// GridViewColumn.CreateCellElement as a TextBlock holding the value's text, where the real
    /// column shows a check box.
    /// </summary>
    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>A column of buttons that show or hide each row's details.</summary>
    public class GridViewToggleRowDetailsColumn : GridViewColumn
    {
    }

    /// <summary>A cell of the grid: the item and the column, and the cell element when one exists.</summary>
    public class GridViewCellInfo
    {
        public GridViewCellInfo(GridViewCellBase cell, GridViewColumn column)
            : this(cell?.DataContext, column, cell)
        {
        }

        public GridViewCellInfo(object item, GridViewColumn column)
            : this(item, column, null)
        {
        }

        internal GridViewCellInfo(object item, GridViewColumn column, GridViewCellBase cell)
        {
            this.Item = item;
            this.Column = column;
            this.Cell = cell;
        }

        public object Item { get; }

        public GridViewColumn Column { get; }

        public GridViewCellBase Cell { get; }
    }

    public class SelectionChangeEventArgs : EventArgs
    {
        public SelectionChangeEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            this.AddedItems = addedItems;
            this.RemovedItems = removedItems;
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }

    public class GridViewAutoGeneratingColumnEventArgs : EventArgs
    {
        public GridViewAutoGeneratingColumnEventArgs(GridViewColumn column, ItemPropertyInfo itemPropertyInfo)
        {
            this.Column = column;
            this.ItemPropertyInfo = itemPropertyInfo;
        }

        public GridViewColumn Column { get; set; }

        public ItemPropertyInfo ItemPropertyInfo { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Here the arguments are plain EventArgs raised straight from BeginEdit, not routed event
    /// arguments as the real class's name implies, so a handler gets no routed source and cannot
    /// mark the event handled.
    /// </summary>
    public class GridViewBeginningEditRoutedEventArgs : EventArgs
    {
        public GridViewBeginningEditRoutedEventArgs(GridViewCell cell, object item)
        {
            this.Cell = cell;
            this.Item = item;
        }

        public GridViewCell Cell { get; }

        public object Item { get; }

        public bool Cancel { get; set; }
    }

    public class GridViewCellValidatingEventArgs : EventArgs
    {
        public GridViewCellValidatingEventArgs(GridViewCell cell, object oldValue, object newValue)
        {
            this.Cell = cell;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public GridViewCell Cell { get; }

        public object OldValue { get; }

        public object NewValue { get; set; }

        public bool IsValid { get; set; } = true;

        public string ErrorMessage { get; set; }
    }

    public class GridViewCellEditEndedEventArgs : EventArgs
    {
        public GridViewCellEditEndedEventArgs(GridViewCell cell, object oldData, object newData, GridViewEditAction editAction)
        {
            this.Cell = cell;
            this.OldData = oldData;
            this.NewData = newData;
            this.EditAction = editAction;
        }

        public GridViewCell Cell { get; }

        public object OldData { get; }

        public object NewData { get; }

        public GridViewEditAction EditAction { get; }
    }

    public class GridViewDistinctValuesLoadingEventArgs : EventArgs
    {
        public GridViewDistinctValuesLoadingEventArgs(GridViewColumn column)
        {
            this.Column = column;
        }

        public GridViewColumn Column { get; }

        public System.Collections.IEnumerable ItemsSource { get; set; }
    }
}
