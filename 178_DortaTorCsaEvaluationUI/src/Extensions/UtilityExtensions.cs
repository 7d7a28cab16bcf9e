using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Utilities;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using Telerik.Windows.Diagrams.Core;

namespace DortaTor.Csa.Evaluation.UI.Extensions
{
    /// <summary>
    /// Class with miscellaneous utility extension methods.
    /// </summary>
    public static class UtilityExtensions
    {
        /// <summary>
        /// Gets the first parent of the specified type of a child <see cref="DependencyObject"/>.
        /// </summary>
        /// <typeparam name="T">The type of parent to search for.</typeparam>
        /// <param name="who">The child.</param>
        /// <returns>The parent if found; null otherwise.</returns>
        public static T ParentOfType<T>(this DependencyObject who) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(who);
            var result = parent as T;
            // Each call climbs one level. The search stops at the visual root with null, and the
            // start element itself is never tested.
            return (null != parent) ? (result ?? parent.ParentOfType<T>()) : default(T);
        }

        /// <summary>
        /// Finds a Parent of a given item on the visual tree.
        /// </summary>
        /// <param name="child">A direct or indirect child of the parent object to be found.</param>
        /// <param name="parentName">A parent object to be found.</param>
        /// <returns>
        /// The first parent item that matches the parentName.
        /// </returns>
        public static T FindParentByName<T>(this DependencyObject child, string parentName) where T : DependencyObject
        {
            if (child == null)
            {
                return null;
            }

            T foundParent = null;

            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            do
            {
                var childControl = parent as FrameworkElement;
                // Both the name and the type must match. Elements that are not a FrameworkElement
                // are passed over.
                if (childControl?.Name == parentName && childControl is T)
                {
                    foundParent = (T)parent;
                    break;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }
            while (parent != null);

            return foundParent;
        }

        /// <summary>
        /// Gets all currently loaded and displayed rows in a data grid.
        /// </summary>
        /// <param name="grid">The data grid to get the rows from.</param>
        /// <returns>All currently loaded rows.</returns>
        public static IEnumerable<DataGridRow> Rows(this DataGrid grid)
        {
            ExceptionHelpers.AssertParameterNotNull(grid, "grid");

            foreach (var item in grid.Items)
            {
                // Virtualized rows that are not generated yet have no container, so they are
                // skipped. Only rows that are currently realized are returned.
                var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(item);
                if (row != null)
                {
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Closes a data grid's items being edited. This commits the changes.
        /// </summary>
        /// <param name="dataGrid">The data grid to commit changes on.</param>
        public static void CloseItemsInEditMode(this DataGrid dataGrid)
        {
            // Closes a data grid's items that are in edit mode.
            if (dataGrid != null)
            {
                // Only a ListCollectionView supports committing here. A null ItemsSource or any
                // other view type leaves the grid unchanged.
                if (CollectionViewSource.GetDefaultView(dataGrid.ItemsSource) is ListCollectionView view)
                {
                    if (view.IsAddingNew)
                    {
                        view.CommitNew();
                    }

                    if (view.IsEditingItem)
                    {
                        view.CommitEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Simulates the sorting of a data grid by a given column in the specified sort direction.
        /// </summary>
        /// <param name="dataGrid">The data grid to sort.</param>
        /// <param name="columnIndex">The index of the column to sort by, zero-based.</param>
        /// <param name="sortDirection">Sort descending or not.</param>
        public static void SortDataGrid(this DataGrid dataGrid, int columnIndex = 0, ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            ExceptionHelpers.AssertParameterNotNull(dataGrid, "dataGrid");
            // The valid range is 0 to Count-1 inclusive, so a grid with no columns is always
            // rejected.
            ExceptionHelpers.AssertParameterInRange(columnIndex, 0, dataGrid.Columns.Count - 1, "columnIndex");

            // Clear current sorts.
            dataGrid.Items.SortDescriptions.Clear();

            // Get the column by which to sort
            DataGridColumn column = dataGrid.Columns[columnIndex];

            // Apply sort
            dataGrid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, sortDirection));

            // Set visual sort direction
            foreach (DataGridColumn c in dataGrid.Columns)
            {
                // Every column arrow is cleared first, so only the sorted column shows a
                // direction.
                c.SortDirection = null;
            }

            // This sets only the header arrow. The actual ordering comes from the SortDescription
            // added above.
            column.SortDirection = sortDirection;

            // Refresh items to display sort
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Copies a binding, so that a binding already in use can be changed (e.g. its converter parameter) and set again.
        /// </summary>
        /// <param name="binding">The binding to copy.</param>
        /// <returns>A new binding with the same source, path, mode, conversion and validation.</returns>
        public static Binding Clone(this Binding binding)
        {
            binding.AssertNotNull(nameof(binding));
            var copy = new Binding
            {
                Path = binding.Path,
                XPath = binding.XPath,
                Mode = binding.Mode,
                UpdateSourceTrigger = binding.UpdateSourceTrigger,
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                ConverterCulture = binding.ConverterCulture,
                StringFormat = binding.StringFormat,
                TargetNullValue = binding.TargetNullValue,
                FallbackValue = binding.FallbackValue,
                BindingGroupName = binding.BindingGroupName,
                Delay = binding.Delay,
                IsAsync = binding.IsAsync,
                AsyncState = binding.AsyncState,
                BindsDirectlyToSource = binding.BindsDirectlyToSource,
                NotifyOnSourceUpdated = binding.NotifyOnSourceUpdated,
                NotifyOnTargetUpdated = binding.NotifyOnTargetUpdated,
                NotifyOnValidationError = binding.NotifyOnValidationError,
                ValidatesOnDataErrors = binding.ValidatesOnDataErrors,
                ValidatesOnExceptions = binding.ValidatesOnExceptions,
                ValidatesOnNotifyDataErrors = binding.ValidatesOnNotifyDataErrors,
                UpdateSourceExceptionFilter = binding.UpdateSourceExceptionFilter
            };

            // A binding takes one source only: an element name, a relative source or an object.
            if (binding.ElementName != null)
            {
                copy.ElementName = binding.ElementName;
            }
            else if (binding.RelativeSource != null)
            {
                copy.RelativeSource = binding.RelativeSource;
            }
            else if (binding.Source != null)
            {
                copy.Source = binding.Source;
            }

            binding.ValidationRules.ForEach(copy.ValidationRules.Add);
            return copy;
        }

        /// <summary>
        /// Creates a new graph that is a copy of an existing XElement hierarchy but using a different namespace for the elements.
        /// </summary>
        /// <param name="element">An element to change namespace.</param>
        /// <param name="ns">The new XML namespace to apply to elements in the hierarchy.</param>
        /// <returns>A new XML graph that depicts the input graph.</returns>
        public static XElement SetNamespace(this XElement element, XNamespace ns)
        {
            if (element == null || ns == null)
            {
                throw new ArgumentNullException("Needs a non-null element and namespace");
            }

            // A RadDiagram element is returned as the same instance with its subtree unchanged, so
            // the diagram content keeps its own namespace.
            if (element.Name == "RadDiagram")
            {
                return element;
            }

            // Attribute names keep their original namespaces. Only element names are moved into
            // ns.
            var copy = new XElement(ns + element.Name.LocalName, element.Attributes());

            foreach (var node in element.Nodes())
            {
                // The copy is built depth-first, and children keep their original order.
                copy.Add(node is XElement elem ? elem.SetNamespace(ns) : node);
            }

            return copy;
        }
    }
}
