using DortaTor.Csa.Evaluation.UI.Controls;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Extensions
{
    /// <summary>
    /// Extension methods for operating on <see cref="UIElementCollection"/>.
    /// </summary>
    public static class ErrorIndicatorExtensions
    {
        /// <summary>
        /// Adds an error indictor to a collection of UI elements.
        /// </summary>
        /// <param name="children">The collections to add to.</param>
        /// <param name="transaction">The transaction to attach to the indicator.</param>
        /// <param name="button">The button that the error indicator displays for.</param>
        /// <param name="placement">The location of the indicator with respect to the button.</param>
        /// <returns>The error indicator that was created.</returns>
        public static TransactionCommandErrorIndicator AddErrorIndicator(this UIElementCollection children, Transaction transaction, Button button, BalloonPlacement placement)
        {
            children.AssertNotNull("children");
            transaction.AssertNotNull("transaction");
            button.AssertNotNull("button");
            // The indicator copies the button's grid cell, so the button must already have its
            // Grid row and column set before this call.
            var indicator = ErrorIndicatorExtensions.CreateErrorIndicator(button, placement);
            var viewModel = new TransactionCommandViewModel(transaction);
            indicator.DataContext = viewModel;
            // Clicks on the button now run the view model's command, which replaces any command
            // the button had before.
            button.Command = viewModel.Command;
            // The indicator is added after the button, so it sits above the button in the same
            // cell when both share a panel.
            children.Add(indicator);
            return indicator;
        }

        /// <summary>
        /// Adds an error indictor to a collection of UI elements.
        /// </summary>
        /// <param name="children">The collections to add to.</param>
        /// <param name="action">The action that the indicator may display.</param>
        /// <param name="button">The button that the error indicator displays for.</param>
        /// <param name="placement">The location of the indicator with respect to the button.</param>
        /// <returns>The error indicator that was created.</returns>
        public static TransactionCommandErrorIndicator AddErrorIndicator(this UIElementCollection children, Action action, Button button, BalloonPlacement placement = BalloonPlacement.TopRight)
        {
            children.AssertNotNull("children");
            action.AssertNotNull("action");
            button.AssertNotNull("button");
            var indicator = ErrorIndicatorExtensions.CreateErrorIndicator(button, placement);
            var viewModel = new TransactionCommandViewModel(action);
            indicator.DataContext = viewModel;
            button.Command = viewModel.Command;
            children.Add(indicator);
            return indicator;
        }

        /// <summary>
        /// Adds an error indictor to a collection of UI elements.
        /// </summary>
        /// <param name="children">The collections to add to.</param>
        /// <param name="message">The message to attach to the indicator.</param>
        /// <param name="button">The button that the error indicator displays for.</param>
        /// <param name="placement">The location of the indicator with respect to the button.</param>
        /// <returns>The error indicator that was created.</returns>
        public static TransactionCommandErrorIndicator AddErrorIndicator(this UIElementCollection children, string message, Button button, BalloonPlacement placement)
        {
            children.AssertNotNull("children");
            message.AssertNotNullOrEmpty("message");

            // This overload leaves the button's command as it is, because a message alone has
            // nothing to run.
            var indicator = ErrorIndicatorExtensions.CreateErrorIndicator(button, placement);
            var viewModel = new TransactionCommandViewModel(message);
            indicator.DataContext = viewModel;
            children.Add(indicator);
            return indicator;
        }

        /// <summary>
        /// Adds an error indictor to a collection of UI elements.
        /// </summary>
        /// <param name="children">The collections to add to.</param>
        /// <param name="message">The message to attach to the indicator.</param>
        /// <param name="button">The button that the error indicator displays for.</param>
        /// <param name="placement">The location of the indicator with respect to the button.</param>
        /// <param name="autoClose">True to automatically close the error indicator.</param>
        /// <returns>The error indicator that was created.</returns>
        public static TransactionCommandErrorIndicator AddErrorIndicator(this UIElementCollection children, string message, Button button, BalloonPlacement placement, bool autoClose)
        {
            children.AssertNotNull("children");
            message.AssertNotNullOrEmpty("message");

            // This works the same as the overload without autoClose: it shows a message, does not
            // change the button's command, and adds the indicator last so it draws on top.
            var indicator = ErrorIndicatorExtensions.CreateErrorIndicator(button, placement, autoClose);
            var viewModel = new TransactionCommandViewModel(message);
            indicator.DataContext = viewModel;
            children.Add(indicator);
            return indicator;
        }

        /// <summary>
        /// Removes all the error indicators from the collection.
        /// </summary>
        /// <param name="children">The collection to work on.</param>
        public static void RemoveErrorIndicators(this UIElementCollection children)
        {
            children.AssertNotNull("children");

            // ToList takes a snapshot so that removing items later does not change the collection
            // while it is being enumerated.
            var indicators = children.OfType<TransactionCommandErrorIndicator>().ToList();
            // The view models are disposed before their indicators leave the tree. Data contexts
            // that are not a ViewModelBase are skipped.
            indicators.Select(i => i.DataContext).OfType<ViewModelBase>().ForEach(i => i.Dispose());
            // If no indicators are found, nothing is removed.
            indicators.ForEach(children.Remove);
        }

        private static TransactionCommandErrorIndicator CreateErrorIndicator(Button button, BalloonPlacement placement)
        {
            // The negative top and left margins shift the indicator 8 units up and 8 units left
            // from the cell's top-left corner, so it overlaps the button's corner.
            var indictor = new TransactionCommandErrorIndicator
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(-8, -8, 0, 0)
            };

            // Link the button's grid properties to the indictor so that it will display overtop of the button when displayed.
            Grid.SetRow(indictor, Grid.GetRow(button));
            // The spans are copied as well, so a button that spans several cells gets an indicator
            // anchored to the same area.
            Grid.SetRowSpan(indictor, Grid.GetRowSpan(button));

            Grid.SetColumn(indictor, Grid.GetColumn(button));
            Grid.SetColumnSpan(indictor, Grid.GetColumnSpan(button));

            return indictor;
        }

        private static TransactionCommandErrorIndicator CreateErrorIndicator(Button button, BalloonPlacement placement, bool autoClose)
        {
            return CreateErrorIndicator(button, placement);
        }
    }
}
