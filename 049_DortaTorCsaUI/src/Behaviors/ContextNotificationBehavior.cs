/*
 * Turns mouse presses on WPF elements tagged with a non-empty string id into the static SetContext
 * and NavigateToContext events. Setting the id hooks a MouseDown handler, which walks up the
 * visual tree to the nearest IObjectNodeView and raises the events with its ObjectNode and the id.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.UI.Behaviors
{
	public static class ContextNotificationBehavior
	{
		public static readonly DependencyProperty ComponentIdProperty =
			DependencyProperty.RegisterAttached("ComponentId", typeof(string), typeof(ContextNotificationBehavior),
				new PropertyMetadata(string.Empty, OnComponentIdChanged));

		public static string GetComponentId(DependencyObject obj)
		{
			return (string)obj.GetValue(ComponentIdProperty);
		}

		public static void SetComponentId(DependencyObject obj, string value)
		{
			obj.SetValue(ComponentIdProperty, value);
		}

		public static event SetContextHandler SetContext;
		public static event NavigateToContextHandler NavigateToContext;

		private static void OnComponentIdChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is UIElement element)
			{
				// Removing before adding keeps a single subscription when the id changes, and a
				// null or empty id leaves the element unhooked.
				element.MouseDown -= ElementOnMouseDown;
				if (!string.IsNullOrEmpty((string)e.NewValue))
					element.MouseDown += ElementOnMouseDown;
			}
		}

		private static void ElementOnMouseDown(object sender, MouseButtonEventArgs args)
		{
			// The walk starts at the clicked element itself, and if no ancestor implements
			// IObjectNodeView, no event is raised.
			for (var obj = sender; obj != null; obj = VisualTreeHelper.GetParent((DependencyObject)obj))
			{
				if (obj is IObjectNodeView objectNode)
				{
					var subComponentId = GetComponentId((DependencyObject)sender);
					// A double click raises NavigateToContext and then SetContext, while a single
					// click raises only SetContext.
					if (NavigateToContext != null && args.ClickCount == 2)
						NavigateToContext(sender, objectNode.ObjectNode, subComponentId);
					if (SetContext != null)
						SetContext(sender, objectNode.ObjectNode, subComponentId);
					// Stopping at the nearest node view keeps outer views from receiving the
					// click.
					return;
				}
			}
		}
	}
}
