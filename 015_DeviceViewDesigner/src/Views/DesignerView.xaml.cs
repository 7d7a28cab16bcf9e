/*
 * Hosts the device diagram editor in design mode and connects it to the designer view model, which
 * receives the diagram instance and drives the grid size. Diagram events drive the side panels:
 * selection picks the view model's selected shape and the properties editor, added or removed
 * items open or close that editor, and a dropped gallery item becomes a new block shape at the
 * drop point. Grid width and height from the view model set both the drawn background grid and the
 * snap step, and are applied again whenever the view model raises GridDimensionsChanged. Dispose
 * detaches the handlers that the constructor attaches to the diagram, the view and the view model.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.UI.Device.Controls;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.UI;
using DeviceViewDesigner.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Primitives;
using Telerik.Windows.DragDrop;

namespace DeviceViewDesigner.Views
{
    /// <summary>
    /// User control to contain all devices
    /// </summary>
    public sealed partial class DesignerView : IDisposable
    {
        /// <summary>
        /// Header shown whenever no shape-specific editor is open.
        /// </summary>
        private const string DefaultBlockPropertiesEditorHeader = "Block Properties Editor";
        private readonly DeviceViewDesignerViewModel viewmodel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerView"/> class.
        /// </summary>
        /// <param name="viewModel">View model for data context</param>
        public DesignerView(DeviceViewDesignerViewModel viewModel)
        {
            InitializeComponent();
            DragDropManager.AddDragInitializeHandler(this.ToolboxPanel, ToolboxDragService.OnDragInitialized);
            // The view model must be assigned before SetCellDimensions below, whose null guard
            // would otherwise skip applying the grid.
            this.DataContext = this.viewmodel = viewModel;
            this.viewmodel.Diagram = this.DeviceBlockControl.Diagram;
            this.DeviceBlockControl.Diagram.IsDesignMode = true;
            this.GroupSelectorContentControl.Content =
                new ShapeVisibilityBindingSelector(this.DeviceBlockControl.Diagram);
            
            this.DeviceBlockControl.Diagram.ItemsChanged += OnDiagramItemsChanged;
            // Selection drives both the single-shape properties panel and the type-specific
            // properties editor.
            this.DeviceBlockControl.Diagram.SelectionChanged += this.DiagramOnSelectionChanged;
            // A block of the gallery that is dropped on the diagram is added where it is dropped.
            this.DeviceBlockControl.Diagram.AllowDrop = true;
            this.DeviceBlockControl.Diagram.Drop += this.OnDiagramDrop;
            ScrollViewer.SetHorizontalScrollBarVisibility(this.DeviceBlockControl.Diagram, ScrollBarVisibility.Auto);
            ScrollViewer.SetVerticalScrollBarVisibility(this.DeviceBlockControl.Diagram, ScrollBarVisibility.Auto);
            // Applies the view model's current grid size once; later changes arrive through
            // OnGridDimensionsChanged.
            SetCellDimensions();

            this.IsVisibleChanged += this.OnDesignerViewVisibleChanged;
            // This subscription keeps a reference from the view model to this view until Dispose
            // removes it.
            this.viewmodel.GridDimensionsChanged += this.OnGridDimensionsChanged;
        }

        public DeviceInfo SelectedDevice => this.viewmodel?.SelectedDevice;

        public XElement GetXml()
        {
            var str = this.DeviceBlockControl.Diagram.Save();
            // An empty save result yields null instead of reaching XElement.Parse, which throws on
            // empty text.
            return string.IsNullOrEmpty(str) ? null : XElement.Parse(str);
        }

        public DortaTor.Csa.Evaluation.Devices.Interfaces.IDevice CloneSelectedDevice()
        {
            // Returns null when nothing is selected; otherwise asks the view model for a device by
            // the selected device's ExtensionId.
            return this.viewmodel.SelectedDevice == null
                ? null
                : this.viewmodel.GetDevice(this.viewmodel.SelectedDevice.ExtensionId);
        }

        public void ReleaseDevice(DortaTor.Csa.Evaluation.Devices.Interfaces.IDevice device)
        {
            // Null is rejected before the device is passed on to the view model.
            device.AssertNotNull(nameof(device));
            this.viewmodel.ReleaseDevice(device);
        }

        /// <summary>
        /// Removes exactly the handlers attached in the constructor.
        /// </summary>
        public void Dispose()
        {
            this.DeviceBlockControl.Diagram.ItemsChanged -= OnDiagramItemsChanged;
            this.IsVisibleChanged -= this.OnDesignerViewVisibleChanged;
            this.DeviceBlockControl.Diagram.SelectionChanged -= this.DiagramOnSelectionChanged;
            this.DeviceBlockControl.Diagram.Drop -= this.OnDiagramDrop;
            this.viewmodel.GridDimensionsChanged -= this.OnGridDimensionsChanged;
        }

        internal void SetCellDimensions(double width, double height)
        {
            // Cell size and snap step are set together so that dragged shapes land on the drawn
            // grid lines.
            BackgroundGrid.SetCellSize(this.DeviceBlockControl.Diagram, new Size(width, height));
            // Snap values are truncated to whole pixels: a width of 12.7 draws 12.7-pixel cells
            // but snaps every 12 pixels.
            this.DeviceBlockControl.Diagram.SnapX = (int)width;
            this.DeviceBlockControl.Diagram.SnapY = (int)height;
        }

        /// <summary>
        /// Shows the editor for a shape whose PropertiesEditorType can be created as a
        /// FrameworkElement; a null shape, no editor type or a failed creation falls through to the
        /// default header and a collapsed panel.
        /// </summary>
        private void ShowPropertiesEditor(DeviceDiagramShape shape)
        {
            if (shape != null)
            {
                shape.Focus();
                if (shape.PropertiesEditorType != null)
                {
                    FrameworkElement propertyEditor;
                    try
                    {
                        propertyEditor = Activator.CreateInstance(shape.PropertiesEditorType) as FrameworkElement;
                    }
                    catch
                    {
                        // OK, this shhhouldn't ever happen, as it is better that we do not have a PropertiesEditorType which cannot be initialized into a FrameworkElement
                        // But in case someone ends up putting in an incorrect type we fall back to showing the default view here: no editor
                        propertyEditor = null;
                    }

                    if (propertyEditor != null)
                    {
                        var blockShape = shape as BlockShape;
                        propertyEditor.DataContext = null;
                        // A block shape's editor edits its Block, any other shape's editor edits
                        // the shape itself; OnDiagramItemsChanged compares removed items against
                        // this same object.
                        propertyEditor.DataContext = blockShape?.Block ?? (object)shape;
                        // The header comes from the edited object's type, so a block of type Gain
                        // gives "Gain Properties".
                        this.blockPropertiesEditorPane.Header = (blockShape != null
                            ? blockShape.Block.GetType().Name
                            : shape.GetType().Name) + " Properties";
                        this.PropertiesEditor.Content = propertyEditor;
                        this.ShapePropertiesPanel.Visibility = Visibility.Visible;
                        return;
                    }
                }
            }

            this.blockPropertiesEditorPane.Header = DefaultBlockPropertiesEditorHeader;
            this.ShapePropertiesPanel.Visibility = Visibility.Collapsed;
        }

        private void OnGridDimensionsChanged(object sender, EventArgs e)
        {
            SetCellDimensions();
        }

        private void SetCellDimensions()
        {
            if (this.DeviceBlockControl != null && this.viewmodel != null)
            {
                // Both dimensions are read on each call, so a change to either one reapplies both.
                var gridWidth = this.viewmodel.GridWidth.Value;
                var gridHeight = this.viewmodel.GridHeight.Value;

                BackgroundGrid.SetCellSize(this.DeviceBlockControl.Diagram,
                    new Size(gridWidth, gridHeight));
                this.DeviceBlockControl.Diagram.SnapX = (int)gridWidth;
                this.DeviceBlockControl.Diagram.SnapY = (int)gridHeight;
            }
        }

        /// <summary>
        /// Closes the open editor when its edited shape or block leaves the diagram, then opens the
        /// editor of the last newly added shape that has one.
        /// </summary>
        private void OnDiagramItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            var propertyEditor = this.PropertiesEditor.Content as FrameworkElement;
            var editContext = propertyEditor?.DataContext;
            if (e.OldItems != null && editContext != null)
            {
                // Matches an editor that was bound to the removed shape itself.
                if (e.OldItems.OfType<DeviceDiagramShape>().Any(editContext.Equals))
                {
                    this.ShowPropertiesEditor(null);
                }

                // Matches an editor that was bound to the Block of a removed block shape.
                if (e.OldItems.OfType<BlockShape>().Any(s => s.Block != null && editContext.Equals(s.Block)))
                {
                    this.ShowPropertiesEditor(null);
                }
            }

            // Runs after the removal checks, so when one change both removes and adds items the
            // new shape's editor is the one left showing.
            if (e.NewItems != null)
            {
                var lastNewShape = e.NewItems.OfType<DeviceDiagramShape>().LastOrDefault(s => s.PropertiesEditorType != null);
                if (lastNewShape != null)
                {
                    this.ShowPropertiesEditor(lastNewShape);
                }
            }
        }

        private void OnDiagramDrop(object sender, DragEventArgs e)
        {
            // Only data carrying a BlockGalleryItem creates a block; any other dropped data, or a
            // null block, adds nothing.
            var block = (e.Data.GetData(typeof(BlockGalleryItem)) as BlockGalleryItem)?.CreateBlock();
            if (block != null)
            {
                // The drop point is taken relative to the diagram, so the new shape appears under
                // the cursor.
                this.DeviceBlockControl.Diagram.Items.Add(new BlockShape { Block = block, Position = e.GetPosition(this.DeviceBlockControl.Diagram) });
            }
        }

        private void DiagramOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            var items = this.DeviceBlockControl.Diagram.SelectedItems.ToList();
            var shapes = items.OfType<DeviceDiagramShape>().ToList();
            // Only a single selected device shape becomes the view model's SelectedShape; with
            // none or several, the previous SelectedShape remains and only the panel is disabled.
            if (shapes.Count == 1)
            {
                this.viewmodel.SelectedShape = shapes.First();
                this.SingleShapeProperties.IsEnabled = true;
            }
            else
            {
                this.SingleShapeProperties.IsEnabled = false;
            }

            // With several shapes selected, the last one that has an editor type is shown; if none
            // has one, the editor closes.
            var lastSelectedShape =
                shapes.LastOrDefault(s => s.PropertiesEditorType != null);

            this.ShowPropertiesEditor(lastSelectedShape);
        }

        private void OnDesignerViewVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.viewmodel.NotifyVisibilityChanged(this.IsVisible);
        }

        private void OnDesignerViewLoaded(object sender, RoutedEventArgs e)
        {
            //Get any command arguments to open a file
            var args = Environment.GetCommandLineArgs();

            // Get path from command line and remove any initial command line arguments
            var filePath = args.Skip(1).Where(a => !a.StartsWith("/", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (filePath != null)
            {
                this.viewmodel.OpenFile(filePath);
            }
        }

        private void ScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Intercept the MouseWheel event to ensure the ScrollViewer always scrolls (zooming if ctrl key is pressed)
            //instead of updating a focussed UI element beneath the mouse cursor. Must fix in ScrollViewer capture phase (PreviewMouseWheel),
            //rather than try to fix in parent element.
            var focusedElement = Keyboard.FocusedElement;
            var scrollViewer = sender as ScrollViewer;
            if (focusedElement == null)
            {
                this.ScrollWheel(scrollViewer, e);
            }
            else
            {
                // The wheel is left to text boxes, combo boxes and their items so that they keep
                // their own wheel behaviour while focused.
                if (!(focusedElement is TextBox) && !(focusedElement is RadComboBox) && !(focusedElement is RadComboBoxItem))
                {
                    this.ScrollWheel(scrollViewer, e);
                }
            }
        }

        private void ScrollWheel(ScrollViewer scrollViewer, MouseWheelEventArgs e)
        {
            if (scrollViewer != null)
            {
                // Delta is positive when the wheel turns away from the user, so +120 lowers the
                // offset by 120 and scrolls up.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                // Marking the event handled stops it from reaching the element under the cursor.
                e.Handled = true;
            }
        }
    }
}
