using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// A block of a device diagram: it belongs to a device, has ports that nets join, and properties that can be
    /// bound to device parameters. Derived blocks calculate their outputs from their properties and inputs.
    /// </summary>
    public abstract class Block : ViewModelBase
    {
        private readonly ObservableCollection<BlockPort> ports = new ObservableCollection<BlockPort>();
        private readonly List<IDeviceParameterBinding> properties = new List<IDeviceParameterBinding>();
        private IDevice device;

        protected Block()
        {
            this.Ports = new ReadOnlyObservableCollection<BlockPort>(this.ports);
        }

        public ReadOnlyObservableCollection<BlockPort> Ports { get; }

        public IEnumerable<IDeviceParameterBinding> Properties => this.properties;

        /// <summary>
        /// Gets or sets the device whose parameters the block's properties bind to.
        /// </summary>
        public IDevice Device
        {
            get => this.device;
            set
            {
                if (this.SetPropertyValue(ref this.device, value, nameof(this.Device)))
                {
                    this.OnDeviceChanged();
                }
            }
        }

        public void AddPort(BlockPort port)
        {
            port.AssertNotNull(nameof(port));
            this.ports.Add(port);
        }

        public void RemovePort(BlockPort port)
        {
            port?.Net?.RemovePort(port);
            this.ports.Remove(port);
        }

        /// <summary>
        /// Recalculates the block's outputs; called when an input or a property changes.
        /// </summary>
        public void CalculateOutputs()
        {
            this.DoCalculateOutputs();
        }

        internal void RegisterProperty(IDeviceParameterBinding property)
        {
            this.properties.Add(property);
        }

        internal void OnPropertyValueChanged(IDeviceParameterBinding property)
        {
            this.PropertyValueChanged(property);
            this.CalculateOutputs();
        }

        protected virtual void DoCalculateOutputs()
        {
        }

        protected virtual void PropertyValueChanged(IDeviceParameterBinding property)
        {
        }

        protected virtual void OnDeviceChanged()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var port in this.ports.ToList())
                {
                    this.RemovePort(port);
                }

                this.properties.OfType<IDisposable>().ToList().ForEach(p => p.Dispose());
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// An input or output of a block; a net joins it to the ports of other blocks.
    /// </summary>
    public class BlockPort : ViewModelBase, INetConnector
    {
        private Net net;
        private object data;

        public BlockPort(Block block, string name, BlockPortDirection direction)
        {
            block.AssertNotNull(nameof(block));
            this.Block = block;
            this.Name = name;
            this.Direction = direction;
        }

        public Block Block { get; }

        public string Name { get; }

        public BlockPortDirection Direction { get; }

        public Net Net
        {
            get => this.net;
            set => this.SetPropertyValue(ref this.net, value, nameof(this.Net));
        }

        /// <summary>
        /// Gets or sets the value at the port; an output hands it on to its net, an input recalculates its block.
        /// </summary>
        public object Data
        {
            get => this.data;
            set
            {
                if (!this.SetPropertyValue(ref this.data, value, nameof(this.Data)))
                {
                    return;
                }

                if (this.Direction == BlockPortDirection.Output)
                {
                    this.net?.Propagate(this);
                }
                else
                {
                    this.Block.CalculateOutputs();
                }
            }
        }
    }

    /// <summary>
    /// A wire of a device diagram: carries the value of its output port to its input ports.
    /// </summary>
    public class Net : ViewModelBase
    {
        /// <summary>How often a value may pass through one net during one change, so that loops end.</summary>
        public const int MaxPropagationTries = 100;

        private readonly ObservableCollection<BlockPort> ports = new ObservableCollection<BlockPort>();
        private int propagationDepth;

        public Net()
        {
            this.Ports = new ReadOnlyObservableCollection<BlockPort>(this.ports);
        }

        public event EventHandler<EventArgs<Net>> PropagationTriesExceeded;

        public ReadOnlyObservableCollection<BlockPort> Ports { get; }

        public void AddPort(BlockPort port)
        {
            port.AssertNotNull(nameof(port));
            if (!this.ports.Contains(port))
            {
                port.Net?.RemovePort(port);
                this.ports.Add(port);
                port.Net = this;
                var source = this.ports.FirstOrDefault(p => p.Direction == BlockPortDirection.Output);
                if (source != null)
                {
                    this.Propagate(source);
                }
            }
        }

        public void RemovePort(BlockPort port)
        {
            if (port != null && this.ports.Remove(port))
            {
                port.Net = null;
            }
        }

        internal void Propagate(BlockPort source)
        {
            if (this.propagationDepth >= MaxPropagationTries)
            {
                new EventArgs<Net>(this).Raise(this, ref this.PropagationTriesExceeded);
                return;
            }

            this.propagationDepth++;
            try
            {
                foreach (var input in this.ports.Where(p => p.Direction == BlockPortDirection.Input).ToList())
                {
                    input.Data = source.Data;
                }
            }
            finally
            {
                this.propagationDepth--;
            }
        }
    }

    /// <summary>
    /// A property of a block that holds its own value or, bound, the value of a device parameter (of a page of it).
    /// </summary>
    public class BlockProperty<T> : ViewModelBase, IDeviceParameterBinding
    {
        private IDeviceParameter boundParameter;
        private int pageIndex;
        private T value;

        public BlockProperty(Block block, string name)
        {
            block.AssertNotNull(nameof(block));
            this.Block = block;
            this.Name = name;
            block.RegisterProperty(this);
        }

        public Block Block { get; }

        public string Name { get; }

        public IDeviceParameter BindToDeviceParameter
        {
            get => this.boundParameter;
            set
            {
                if (!ReferenceEquals(this.boundParameter, value))
                {
                    this.Unhook();
                    this.boundParameter = value;
                    this.Hook();
                    this.ProcessPropertyBinding();
                    this.OnPropertyChanged(nameof(this.BindToDeviceParameter));
                    this.OnPropertyChanged(nameof(this.HasBinding));
                }
            }
        }

        public int BindToDeviceParameterPageIndex
        {
            get => this.pageIndex;
            set
            {
                if (this.SetPropertyValue(ref this.pageIndex, value, nameof(this.BindToDeviceParameterPageIndex)))
                {
                    this.ProcessPropertyBinding();
                }
            }
        }

        public bool HasBinding => this.boundParameter != null;

        public bool HasEnumerationBinding => this.boundParameter?.Validator is Validation.IEnumValidator;

        /// <summary>
        /// Gets or sets the value: the bound parameter's data, or the property's own value when unbound.
        /// </summary>
        public T Data
        {
            get => this.BoundParameter is IDeviceParameter<T> p ? p.Data : this.value;
            set
            {
                if (this.BoundParameter is IDeviceParameter<T> p)
                {
                    p.Data = value;
                }
                else if (this.SetPropertyValue(ref this.value, value, nameof(this.Data)))
                {
                    this.Block.OnPropertyValueChanged(this);
                }
            }
        }

        /// <summary>
        /// Gets the bound parameter, or the page of it that the property names.
        /// </summary>
        protected IDeviceParameter BoundParameter =>
            this.boundParameter is IPagedDeviceParameter paged ? paged.Wrappers[this.pageIndex] : this.boundParameter;

        protected virtual void ProcessPropertyBinding()
        {
            this.OnPropertyChanged(nameof(this.Data));
            this.Block.OnPropertyValueChanged(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Unhook();
            }

            base.Dispose(disposing);
        }

        private void Hook()
        {
            if (this.boundParameter != null)
            {
                this.boundParameter.DataChanged += this.BoundParameterOnDataChanged;
            }
        }

        private void Unhook()
        {
            if (this.boundParameter != null)
            {
                this.boundParameter.DataChanged -= this.BoundParameterOnDataChanged;
            }
        }

        private void BoundParameterOnDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.Data));
            this.Block.OnPropertyValueChanged(this);
        }
    }
}
