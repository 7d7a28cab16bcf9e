/*
 * Code-behind for a diagram block that, outside runtime mode, lets the user drag tagged child
 * elements around a grid and, in runtime mode, routes clicks to the shape or toggles a boolean
 * parameter. A mouse-down on an item records it in movingItem and sets movingEnabled. Mouse moves
 * then write new coordinates to the item's CustomContentItem until button-up or leaving the grid
 * ends the drag. The grid's SizeChanged handler is attached on mouse-down and detached on unload;
 * it pulls items back inside when the grid shrinks. Canvas text blocks get their MaxWidth capped
 * after each load or resize.
 */
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.UI;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Point = System.Windows.Point;


namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
	public partial class CustomBlockView
	{
		/// <summary>
		/// True only from an item mouse-down outside runtime mode until the next button-up or mouse
		/// leave; mouse moves are ignored otherwise.
		/// </summary>
		private bool movingEnabled;
		/// <summary>
		/// The dragged element, but the size-changed pass also overwrites it with each child it
		/// visits, so MoveItem and SetMaxSize act on whichever element was set last.
		/// </summary>
		private FrameworkElement movingItem;

		public CustomBlockView()
		{
			InitializeComponent();
		}

		private static void ResizeCanvasTextBlocks(Canvas canvas)
		{
			// Queued at ContextIdle so it runs after layout, when the canvas ActualWidth is known.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, () =>
                {
                    canvas.Children.OfType<TextBlock>().ForEach(t =>
                        {
                            double maxWidth = canvas.ActualWidth - Canvas.GetLeft(t);
                            // For example, a canvas 200 wide with text at left 150 gives MaxWidth
                            // 50; text at or past the edge, or with Left unset (NaN), gets the
                            // full canvas width.
                            t.MaxWidth = maxWidth > 0 ? maxWidth : canvas.ActualWidth;
                        });
                });
		}

		private void ProcessMouseClick(object sender, bool isDoubleClick)
		{
			if (sender is FrameworkElement fe && fe.DataContext is DeviceDiagramShape shape)
			{
				if (shape.IsRuntimeMode)
				{
					// Does nothing unless the shape implements IRuntimeClickable.
					shape.RunIfType<IRuntimeClickable>(rtc => rtc.RuntimeClicked(isDoubleClick));
				}
				else
				{
					shape.IsSelected = true;
				}
			}
		}

		private void OnCustomBlockMouseMove(object sender, MouseEventArgs e)
		{
			var parent = (Grid)sender;
			if (movingEnabled)
			{
				Point mousePosition = e.GetPosition(parent);
				double left = mousePosition.X;
				double top = mousePosition.Y;

				// The mouse point becomes the item's top-left. A move that would push it past the
				// right or bottom edge is dropped rather than clamped, so with a grid 300 wide and
				// an item 50 wide only X up to 250 is applied.
				if (movingItem.DesiredSize.Width + left <= parent.RenderSize.Width)
				{
					if (movingItem.DesiredSize.Height + top <= parent.RenderSize.Height)
					{
						MoveItem(left, top);
					}
				}
			}
		}

		private void MoveItem(double x, double y)
		{
			if (movingItem != null)
			{
				// Position goes to the model held in Tag; elements without a CustomContentItem tag
				// do not move.
				if (movingItem.Tag is CustomContentItem ci)
				{
					ci.X = x;
					ci.Y = y;
				}
			}
		}

		private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is FrameworkElement fe && fe.DataContext is CustomBlock block && block.Parent is DeviceDiagramShape shape)
			{
				if (!shape.IsRuntimeMode)
				{
					this.movingItem = fe;
					this.movingEnabled = true;

					e.Handled = true;
				}
			}
		}

		private void OnCustomBlockMouseLeave(object sender, MouseEventArgs e)
		{
			movingEnabled = false;
		}

		private void OnCustomBlockMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			movingEnabled = false;
		}

		private void OnCustomBlockSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var parent = (Grid)sender;
			// Takes the first Canvas in the grid; First throws if there is none.
			var children = parent.Children.OfType<Canvas>().First().Children.Cast<FrameworkElement>();
			foreach (FrameworkElement child in children)
			{
				if (child.Tag != null)
				{
					movingItem = child;

					// Path elements are not clamped.
					if (movingItem is Path) continue;

					Point point = child.TranslatePoint(new Point(0, 0), parent);
					SetMaxSize(parent);
					// Shifts the item left so its right edge meets the grid, only when it is
					// narrower than the grid: grid 200, item 80 at X 150 moves to X 120.
					if (point.X + child.ActualWidth > parent.ActualWidth && child.ActualWidth < parent.ActualWidth)
					{
						point.X = parent.ActualWidth - child.ActualWidth;
						MoveItem(point.X, point.Y);
					}

					if (point.Y + child.ActualHeight > parent.ActualHeight && child.ActualHeight < parent.ActualHeight)
					{
						// Uses point.X, which the horizontal step above may already have
						// corrected.
						MoveItem(point.X, parent.ActualHeight - child.ActualHeight);
					}
				}
			}
		}

		private void SetMaxSize(Grid grid)
		{
			if (movingItem != null)
			{
				if (movingItem is TextBlock tb)
				{
					Point point = movingItem.TranslatePoint(new Point(0, 0), grid);
					// Only positive remaining space is applied; otherwise the previous limit
					// stays.
					if (grid.ActualHeight - point.Y > 0)
					{
						tb.MaxHeight = grid.ActualHeight - point.Y;
					}
					if (grid.ActualWidth - point.X > 0)
					{
						tb.MaxWidth = grid.ActualWidth - point.X;
					}
				}
			}
		}

		private void OnCustomBlockUnloaded(object sender, RoutedEventArgs e)
		{
			if (sender is FrameworkElement fe)
			{
				fe.SizeChanged -= OnCustomBlockSizeChanged;
			}
		}

		private void OnCustomBlockMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is FrameworkElement fe)
			{
				//unsubscribe first to avoid double subscription
				fe.SizeChanged -= OnCustomBlockSizeChanged;
				fe.SizeChanged += OnCustomBlockSizeChanged;
			}
		}

		private void OnCustomCanvasLoaded(object sender, RoutedEventArgs e)
		{
			if (sender is Canvas fe)
			{
				ResizeCanvasTextBlocks(fe);
			}
		}

		private void OnCustomCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (sender is Canvas fe)
			{
				ResizeCanvasTextBlocks(fe);
			}
		}

		private void OnCustomBlockTextMouseUp(object sender, MouseButtonEventArgs e)
		{
			var block = (sender as FrameworkElement)?.DataContext as CustomBlock;
			var diagramShape = block?.Parent as DeviceDiagramShape;

			// The toggle applies only in runtime mode, on an enabled block whose view model is a
			// bool parameter.
			if (diagramShape?.IsRuntimeMode == true && block.IsEnabled)
			{
				if (block.ViewModel is Devices.ViewModels.DeviceParameterViewModel<bool> checkbox)
				{
					checkbox.ParameterValue = !checkbox.ParameterValue;
					e.Handled = true;
				}
			}

			// Runs after the runtime toggle. At runtime it does nothing; since this is a release,
			// any drag is then ended.
			OnItemMouseLeftButtonDown(sender, e);
			movingEnabled = false;
		}

		private void OnCustomBlockDeviceParameterControlMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Marking it handled keeps this mouse-up from reaching the block's own release
			// handlers.
			e.Handled = true;
		}
	}
}
