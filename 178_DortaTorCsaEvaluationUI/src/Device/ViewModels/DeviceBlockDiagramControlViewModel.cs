namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Linq;
    using Csa;
    using Csa.Evaluation.Devices.Interfaces;
    using Csa.Evaluation.UI.Device.Blocks;
    using Csa.Evaluation.UI.Device.Models;
    using System.Xml.Linq;
    using System.Collections;

    /// <summary>
    /// Provides the view model for the <see cref="DeviceBlockDiagramControl"/>.
    /// </summary>
    public class DeviceBlockDiagramControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Specifies the owner <see cref="FrameworkElement"/>.
        /// </summary>
        private FrameworkElement owner;

        /// <summary>
        /// The <see cref="DeviceDiagram"/> shown by the <see cref="DeviceBlockDiagramControl"/>.
        /// </summary>
        private DeviceDiagram diagram = new DeviceDiagram();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBlockDiagramControlViewModel"/> class.
        /// </summary>
        /// <param name="owner">Specifies the owner <see cref="FrameworkElement"/>.</param>
        public DeviceBlockDiagramControlViewModel(FrameworkElement owner)
        {
            this.owner = owner;
            // The subscription holds this instance alive while the owner lives, until Dispose
            // removes it.
            this.owner.IsVisibleChanged += this.OwnerOnIsVisibleChanged;
        }

        /// <summary>
        /// Gets the <see cref="DeviceDiagram"/> shown by the <see cref="DeviceBlockDiagramControl"/>.
        /// </summary>
        public DeviceDiagram Diagram
        {
            get { return this.diagram; }
        }

        /// <summary>
        /// Gets a value indicating whether the control is in design mode.
        /// </summary>
        public bool IsDesignMode
        {
            // After disposal, diagram is null and this returns false.
            get { return diagram?.IsDesignMode == true; } 
        }

        /// <summary>
        /// Gets or sets the <see cref="IDeviceBlock"/> shown in the diagram.
        /// </summary>
        /// <value>The block to show.</value>
        public IDeviceBlock DeviceBlock
        {
            // A block that is not a DiagramDeviceBlock reads back as null even when one is set, so
            // the getter can return null after a non-null set.
            get { return diagram?.DeviceBlock as DiagramDeviceBlock; }

            set
            {
                // PropertyChanged is raised only when the value really changes. This setter
                // assumes the diagram has not been disposed.
                if (!Equals(diagram.DeviceBlock, value))
                {
                    diagram.DeviceBlock = value;
                    OnPropertyChanged("DeviceBlock");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether if the DVD is running.
        /// </summary>
        public bool IsDvdRunning
        {
            get { return RuntimeEnvironment.IsDvdRunning; }
        }

        /// <summary>
        /// Loads a diagram.
        /// </summary>
        /// <param name="element">The data to be loaded.</param>
        public void LoadDiagram(XElement element)
        {
            // A null element leaves the current diagram and DataContext as they are.
            if (element != null)
            {
                this.diagram.Load(element);
                // The owner binds to the loaded block itself, not to this view model. DeviceBlock
                // listeners are not notified of this change.
                this.owner.DataContext = this.diagram.DeviceBlock;
            }
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the <see cref="T:System.Windows.DependencyObject"/>.
        /// </summary>
        /// <param name="disposing">A value indicating whether the dependency object is disposing. If so then it will
        /// contain the dependency object. If the object is finalizing then it will be null.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (owner != null)
                {
                    // Unsubscribing releases the handler that the owner holds on this view model.
                    owner.IsVisibleChanged -= this.OwnerOnIsVisibleChanged;
                    owner = null;
                }

                if (diagram != null)
                {
                    diagram.Dispose();
                    diagram = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Intercepts the visibility changed event on the owner to set the visibility of the adorner layers
        /// for all shapes in the diagram.
        /// </summary>
        /// <param name="sender">The object initiating the event.</param>
        /// <param name="args">Event specific arguments.</param>
        private void OwnerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // After Dispose, diagram is null, so an event raised late does nothing.
            if (diagram != null)
            {
                // Adorner layers draw above the adorned elements, so they can stay on screen after
                // the owner is hidden. Hidden, rather than Collapsed, is used when the owner is
                // not visible.
                var newvisibility = (bool)args.NewValue ? Visibility.Visible : Visibility.Hidden;

                diagram.Items
                    .OfType<DeviceDiagramShape>()
                    .Select(AdornerLayer.GetAdornerLayer)
                    .Where(a => a != null)
                    .ToList()
                    .ForEach(a => a.Visibility = newvisibility);
            }
        }
    }
}
