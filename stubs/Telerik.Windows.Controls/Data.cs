// Stands in for Telerik UI for WPF: the data layer under the grid (filter descriptors, notification
// suspension and the grid's filtered item collection).
namespace Telerik.Windows.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty,
    }

    /// <summary>Lets a caller batch several changes and report them once.</summary>
    public interface ISuspendNotifications
    {
        bool NotificationsSuspended { get; }

        void SuspendNotifications();

        void ResumeNotifications();
    }

    public interface IFilterDescriptor : INotifyPropertyChanged
    {
        bool SatisfiesFilter(object item);
    }

    /// <summary>Keeps the items whose member value compares with Value by Operator.</summary>
    public class FilterDescriptor : IFilterDescriptor
    {
        private string member;
        private FilterOperator filterOperator;
        private object value;

        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object value)
        {
            this.member = member;
            this.filterOperator = filterOperator;
            this.value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Member
        {
            get => this.member;
            set => this.Set(ref this.member, value, nameof(this.Member));
        }

        public FilterOperator Operator
        {
            get => this.filterOperator;
            set => this.Set(ref this.filterOperator, value, nameof(this.Operator));
        }

        public object Value
        {
            get => this.value;
            set => this.Set(ref this.value, value, nameof(this.Value));
        }

        public bool IsCaseSensitive { get; set; }

        public bool SatisfiesFilter(object item)
        {
            return Compare(MemberValue.Get(item, this.Member), this.Operator, this.Value, this.IsCaseSensitive);
        }

        /// <summary>Compares an item's value with a filter value.</summary>
        public static bool Compare(object itemValue, FilterOperator filterOperator, object filterValue, bool caseSensitive)
        {
            var comparison = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            string itemText = Convert.ToString(itemValue, CultureInfo.CurrentCulture) ?? string.Empty;
            string filterText = Convert.ToString(filterValue, CultureInfo.CurrentCulture) ?? string.Empty;
            switch (filterOperator)
            {
                case FilterOperator.IsNull:
                    return itemValue == null;
                case FilterOperator.IsNotNull:
                    return itemValue != null;
                case FilterOperator.IsEmpty:
                    return itemText.Length == 0;
                case FilterOperator.IsNotEmpty:
                    return itemText.Length != 0;
                case FilterOperator.StartsWith:
                    return itemText.StartsWith(filterText, comparison);
                case FilterOperator.EndsWith:
                    return itemText.EndsWith(filterText, comparison);
                case FilterOperator.Contains:
                    return itemText.IndexOf(filterText, comparison) >= 0;
                case FilterOperator.DoesNotContain:
                    return itemText.IndexOf(filterText, comparison) < 0;
                case FilterOperator.IsContainedIn:
                    return filterText.IndexOf(itemText, comparison) >= 0;
                case FilterOperator.IsNotContainedIn:
                    return filterText.IndexOf(itemText, comparison) < 0;
                case FilterOperator.IsEqualTo:
                    return CompareValues(itemValue, filterValue, comparison) == 0;
                case FilterOperator.IsNotEqualTo:
                    return CompareValues(itemValue, filterValue, comparison) != 0;
                case FilterOperator.IsLessThan:
                    return CompareValues(itemValue, filterValue, comparison) < 0;
                case FilterOperator.IsLessThanOrEqualTo:
                    return CompareValues(itemValue, filterValue, comparison) <= 0;
                case FilterOperator.IsGreaterThan:
                    return CompareValues(itemValue, filterValue, comparison) > 0;
                case FilterOperator.IsGreaterThanOrEqualTo:
                    return CompareValues(itemValue, filterValue, comparison) >= 0;
                default:
                    return false;
            }
        }

        private static int CompareValues(object itemValue, object filterValue, StringComparison comparison)
        {
            if (itemValue == null || filterValue == null)
            {
                return (itemValue == null ? 0 : 1) - (filterValue == null ? 0 : 1);
            }

            if (itemValue is string || filterValue is string)
            {
                return string.Compare(itemValue.ToString(), filterValue.ToString(), comparison);
            }

            if (itemValue.GetType() != filterValue.GetType())
            {
                try
                {
                    filterValue = itemValue.GetType().IsEnum
                        ? Enum.ToObject(itemValue.GetType(), filterValue)
                        : Convert.ChangeType(filterValue, itemValue.GetType(), CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException || ex is OverflowException)
                {
                    return string.Compare(itemValue.ToString(), filterValue.ToString(), comparison);
                }
            }

            return itemValue is IComparable comparable ? comparable.CompareTo(filterValue) : (Equals(itemValue, filterValue) ? 0 : 1);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Set<T>(ref T field, T newValue, string propertyName)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;
                this.OnPropertyChanged(propertyName);
            }
        }
    }

    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
    }

    /// <summary>Reads a member (a dotted property path, or a column of a data row) of an item.</summary>
    public static class MemberValue
    {
        public static object Get(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }

            object current = item;
            foreach (string part in path.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                if (current is System.Data.DataRowView rowView)
                {
                    current = rowView.Row.Table.Columns.Contains(part) ? rowView[part] : null;
                    continue;
                }

                var property = TypeDescriptor.GetProperties(current).Find(part, false);
                current = property?.GetValue(current);
            }

            return current is DBNull ? null : current;
        }
    }

    /// <summary>
    /// The grid's items: the source items that pass the filter, in source order, raising the source's adds and
    /// removes (or a reset) as they happen.
    /// </summary>
    public class DataItemCollection : IList, INotifyCollectionChanged
    {
        private readonly List<object> items = new List<object>();
        private IEnumerable source;
        private Predicate<object> filter;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerable SourceCollection => this.source;

        /// <summary>The item test; null keeps every item.</summary>
        public Predicate<object> Filter
        {
            get => this.filter;
            set
            {
                this.filter = value;
                this.Refresh();
            }
        }

        public int Count => this.items.Count;

        public bool IsReadOnly => this.source != null;

        public bool IsFixedSize => false;

        public object SyncRoot => this;

        public bool IsSynchronized => false;

        public object this[int index]
        {
            get => this.items[index];
            set => throw new NotSupportedException("Items of a data-bound grid are changed through its source.");
        }

        public void SetSource(IEnumerable newSource)
        {
            if (this.source is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= this.OnSourceCollectionChanged;
            }

            this.source = newSource;
            if (this.source is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += this.OnSourceCollectionChanged;
            }

            this.Refresh();
        }

        /// <summary>Builds the items again from the source and the filter.</summary>
        public void Refresh()
        {
            if (this.source != null)
            {
                this.items.Clear();
                this.items.AddRange(this.source.Cast<object>().Where(this.Passes));
            }
            else if (this.filter != null)
            {
                this.items.RemoveAll(i => !this.Passes(i));
            }

            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int Add(object value)
        {
            this.ThrowIfBound();
            this.items.Add(value);
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, this.items.Count - 1));
            return this.items.Count - 1;
        }

        public void Insert(int index, object value)
        {
            this.ThrowIfBound();
            this.items.Insert(index, value);
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index));
        }

        public void Remove(object value)
        {
            this.ThrowIfBound();
            int index = this.items.IndexOf(value);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            this.ThrowIfBound();
            object value = this.items[index];
            this.items.RemoveAt(index);
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value, index));
        }

        public void Clear()
        {
            this.ThrowIfBound();
            this.items.Clear();
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(object value) => this.items.Contains(value);

        public int IndexOf(object value) => this.items.IndexOf(value);

        public void CopyTo(Array array, int index) => ((ICollection)this.items).CopyTo(array, index);

        public IEnumerator GetEnumerator() => this.items.GetEnumerator();

        private bool Passes(object item) => this.filter == null || this.filter(item);

        private void ThrowIfBound()
        {
            if (this.source != null)
            {
                throw new InvalidOperationException("Items of a data-bound grid are changed through its source.");
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null && e.NewItems.Count == 1)
            {
                object added = e.NewItems[0];
                if (!this.Passes(added))
                {
                    return;
                }

                // The item goes after the last shown item that precedes it in the source.
                int index = 0;
                foreach (object sourceItem in this.source)
                {
                    if (ReferenceEquals(sourceItem, added) || Equals(sourceItem, added))
                    {
                        break;
                    }

                    if (this.Passes(sourceItem))
                    {
                        index++;
                    }
                }

                index = Math.Min(index, this.items.Count);
                this.items.Insert(index, added);
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, index));
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null && e.OldItems.Count == 1)
            {
                object removed = e.OldItems[0];
                int index = this.items.IndexOf(removed);
                if (index >= 0)
                {
                    this.items.RemoveAt(index);
                    this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
                }

                return;
            }

            this.Refresh();
        }
    }
}
