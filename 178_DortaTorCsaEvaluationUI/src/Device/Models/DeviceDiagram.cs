using System;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// The diagram of a device block: it shows the block's saved diagram, puts the blocks of its shapes
    /// into the device block and joins their ports into nets as its connections say, and binds the
    /// shapes to the device's parameters when the device is set.
    /// </summary>
    public class DeviceDiagram : RadDiagram, IDisposable
    {
        private readonly DeviceDiagramPropertyBindingManager propertyBindingManager;
        private readonly DeviceDiagramShapePropertyManager shapePropertyManager;
        private IDeviceBlock deviceBlock;
        private bool isDesignMode;
        private bool loading;

        public DeviceDiagram()
        {
            this.propertyBindingManager = new DeviceDiagramPropertyBindingManager(this);
            this.shapePropertyManager = new DeviceDiagramShapePropertyManager(this);
            this.ItemsChanged += this.OnDiagramItemsChanged;
        }

        /// <summary>
        /// Raised when the device of the diagram's device block is set; the args hold the device.
        /// </summary>
        public event EventHandler<EventArgs<IDevice>> DiagramDeviceChanged;

        /// <summary>
        /// Gets or sets whether the diagram is being designed; otherwise it runs.
        /// </summary>
        public bool IsDesignMode
        {
            get => this.isDesignMode;
            set
            {
                this.isDesignMode = value;
                this.Items.OfType<DeviceDiagramShape>().ForEach(s => s.IsRuntimeMode = !value);
            }
        }

        public IDevice Device => (this.deviceBlock as Block)?.Device;

        public IDeviceBlock DeviceBlock
        {
            get => this.deviceBlock;
            set
            {
                if (ReferenceEquals(this.deviceBlock, value))
                {
                    return;
                }

                if (this.deviceBlock != null)
                {
                    this.deviceBlock.DeviceParametersSet -= this.OnDeviceParametersSet;
                    this.deviceBlock.DeviceModelChanged -= this.OnDeviceModelChanged;
                }

                this.deviceBlock = value;
                if (this.deviceBlock != null)
                {
                    this.deviceBlock.DeviceParametersSet += this.OnDeviceParametersSet;
                    this.deviceBlock.DeviceModelChanged += this.OnDeviceModelChanged;
                    if (this.deviceBlock.DeviceDiagramXml != null)
                    {
                        this.LoadDiagram(this.deviceBlock.DeviceDiagramXml);
                    }

                    if (this.Device != null)
                    {
                        this.OnDeviceChanged(this.Device);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a saved diagram, or a device model that holds one, into the device block (a new one when
        /// the diagram has none) and builds the device block from it.
        /// </summary>
        public void Load(XElement element)
        {
            element.AssertNotNull(nameof(element));
            var block = this.deviceBlock as DiagramDeviceBlock;
            var isNew = block == null;
            block = block ?? new DiagramDeviceBlock();
            var before = block.DeviceDiagramXml;
            if (element.Name.LocalName == "RadDiagram")
            {
                block.DeviceDiagramXml = element;
            }
            else
            {
                block.Deserialize(element.Name.LocalName == "BlockInfo" ? element : new XElement("BlockInfo", element));
            }

            if (isNew)
            {
                this.DeviceBlock = block;
            }
            else if (ReferenceEquals(before, block.DeviceDiagramXml) && before != null)
            {
                // The same diagram raised no change: load it again.
                this.LoadDiagram(before);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ItemsChanged -= this.OnDiagramItemsChanged;
                this.DeviceBlock = null;
                this.propertyBindingManager.Dispose();
                this.shapePropertyManager.Dispose();
                this.Items.OfType<IDisposable>().ToList().ForEach(d => d.Dispose());
                this.Clear();
            }
        }

        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new DeviceDiagramNetConnectionShape(this, this.Device);
        }

        private void LoadDiagram(XElement diagram)
        {
            this.loading = true;
            try
            {
                this.Items.OfType<IDisposable>().ToList().ForEach(d => d.Dispose());
                this.Load(diagram.ToString());
            }
            finally
            {
                this.loading = false;
            }

            this.Items.OfType<DeviceDiagramShape>().ForEach(s => s.IsRuntimeMode = !this.isDesignMode);
            this.RebuildDeviceBlock();
        }

        /// <summary>
        /// Puts the blocks of the shapes into the device block and joins the ports that connections join.
        /// </summary>
        private void RebuildDeviceBlock()
        {
            if (!(this.deviceBlock is DiagramDeviceBlock block))
            {
                return;
            }

            block.Clear();
            this.Items.OfType<BlockShape>().Where(s => s.Block != null).ForEach(s => block.AddBlock(s.Block));
            foreach (var connection in this.Connections)
            {
                var source = FindPort(connection.Source, connection.SourceConnectorPosition);
                var target = FindPort(connection.Target, connection.TargetConnectorPosition);
                // Ports that do not carry what the other requires are drawn joined but pass no data.
                if (source != null && target != null && source.CanConnect(target))
                {
                    block.Connect(source, target);
                }
            }

            if (this.Device != null)
            {
                block.SetDeviceProperties(this.Device, block.Mediator);
            }
        }

        private static BlockPort FindPort(IShape shape, string portName) =>
            (shape as BlockShape)?.Block?.Ports.FirstOrDefault(p => p.Name == portName);

        private void OnDeviceChanged(IDevice device)
        {
            this.propertyBindingManager.BindShapes(device);
            this.Items.OfType<DeviceDiagramNetConnectionShape>().ForEach(c => c.UpdateDiagramInformation(device, this));
            new EventArgs<IDevice>(device).Raise(this, ref this.DiagramDeviceChanged);
        }

        private void OnDeviceParametersSet(object sender, EventArgs<IDevice> e)
        {
            this.OnDeviceChanged(e.Data);
        }

        private void OnDeviceModelChanged(object sender, EventArgs<IDeviceBlock> e)
        {
            if (e.Data.DeviceDiagramXml != null && !this.loading)
            {
                this.LoadDiagram(e.Data.DeviceDiagramXml);
            }
        }

        private void OnDiagramItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            e.NewItems.OfType<DeviceDiagramShape>().ForEach(s => s.IsRuntimeMode = !this.isDesignMode);
            if (!this.loading && (e.NewItems.Concat(e.OldItems).Any(i => i is BlockShape || i is IConnection)))
            {
                this.RebuildDeviceBlock();
            }
        }
    }
}
